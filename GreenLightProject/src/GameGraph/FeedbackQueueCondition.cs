/*
 * Watches a spawn queue's entry link for congestion and turns it into feedback. A target intensity
 * rises when more entities wait than PopulationMin while the entity farthest along the link is not
 * moving, reaching 1 at PopulationMax. Update eases the intensity and uses it to move the link's
 * m_ProblemFract, drive the manager's sound, and emit ring pulses: one every second sized by
 * intensity, plus red positional rings at the link midpoint when intensity exceeds 0.8 and the
 * manager signals danger. Rings live in a pool that is reused once they expire. Draw(EntityDraw)
 * renders the pulses in the world, and Draw(SpriteBatch) uses FeedbackOffscreen.OffscreenTest to
 * place a pointer and the red rings at the screen edge when the midpoint is off screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;
using NodeGraphNS;
using System.Collections.Generic;

namespace GreenLightProject.GameGraph
{
    class FeedbackQueueCondition : Feedback
    {

        SpawnQueue m_Que;
        int m_PopulationMin;
        /// <summary>
        /// PopulationMax - PopulationMin as a float; it is the divisor that maps the queue count to
        /// intensity.
        /// </summary>
        float m_PopulationSpan;

        /// <summary>
        /// Recomputed every Update; m_Intensity is eased toward it.
        /// </summary>
        float m_TargetIntensity;
        /// <summary>
        /// Eased toward the target at 5 per second and snapped to 0 below 0.01.
        /// </summary>
        float m_Intensity;

        /// <summary>
        /// When true, the off-screen pointer and rings are pulled a further 16 pixels inward.
        /// </summary>
        public bool m_ShiftIn = false;

        /// <summary>
        /// Passed to OffscreenTest to move the box that counts as on screen.
        /// </summary>
        public Vector2 m_FieldShift = new Vector2(0f,0f);

        /// <summary>
        /// One-second timer, replaced each time it finishes, that paces the non-positional pulses.
        /// </summary>
        LorvoTec.Timer m_Timer;
        /// <summary>
        /// Eases toward 1 while intensity is above 0 and toward 0 otherwise; the off-screen marker
        /// is skipped below 0.001.
        /// </summary>
        float m_Alpha;

        /// <summary>
        /// Pool of ring pulses: inactive entries are reused first, and the list only grows.
        /// </summary>
        List<FeedbackLCRing> m_Rings;

        Texture2D m_TextureRing;
        Texture2D m_TextureAtten;
        Texture2D m_OffScreen;

        public FeedbackQueueCondition(SpawnQueue queue, int PopulationMin, int PopulationMax)
        {
            AfterHud = true;
            Bloom = true;
            m_Que = queue;
            m_PopulationSpan = (float)(PopulationMax - PopulationMin);
            m_PopulationMin = PopulationMin;

            m_Timer = new Timer(1f);

            m_Rings = new List<FeedbackLCRing>(6);

            m_TextureRing = LorvoTec.TextureManager.GetInstance().Texture("Textures\\ring");
            m_TextureAtten = LorvoTec.TextureManager.GetInstance().Texture("Textures\\attention");
            m_OffScreen = LorvoTec.TextureManager.GetInstance().Texture("Textures\\OffScreenPointer");
        }

        public override void Update(float fDeltaTime, FeedbackManager mngr)
        {
            m_Timer.Update(fDeltaTime);
            if (m_Timer.IsFinished())
            {
                m_Timer = new Timer(1f);
                // Lifetime runs from 1 to 4 seconds and size from 0.1 to 0.4 as intensity goes
                // from 0 to 1; for example, 0.5 gives 2.5 seconds and size 0.25.
                AddRing(m_Intensity * 3f + 1f, (m_Intensity *0.3f) +0.1f);
            }

            // The link's problem fraction is read, moved by dt per second (rising in danger,
            // capped at 1, and falling otherwise, floored at 0), then written back below.
            float mod = m_Que.EntryLink.m_ProblemFract;

            if (m_Intensity > 0f)
            {
                if (m_Intensity > 0.8f)
                {
                    // Too few entities are moving through the intersections

                    mod += fDeltaTime;
                    if (mod > 1f)
                        mod = 1f;
                    mngr.SoundEffect(true, 1f);

                    if (mngr.DangerSignaled())  // Only occasionally flash up the hazard
                    {
                        // The curve midpoint is where the hazard ring is placed.
                        Vector2 pos = m_Que.EntryLink.m_Curve.GetPoint(0.5f);

                        AddRingPos(1f, 0.5f, pos);
                    }
                }
                else // Not In Danger state
                {
                    mngr.SoundEffect(false, m_Intensity);

                    mod -= fDeltaTime;
                    if (mod<0f)
                        mod = 0f;
                }

                // Same exponential ease as the intensity, at rate 1 per second.
                m_Alpha += ((1f) - m_Alpha) * fDeltaTime;
            }
            else
            {
                m_Alpha += ((0f) - m_Alpha) * fDeltaTime;
                mod -= fDeltaTime;
                if (mod<0f)
                    mod = 0f;
            }

            m_Que.EntryLink.m_ProblemFract = mod;

            // Check that there are entities in the queue that could drive through the intersection

            bool mayMove = false;
            float mayMoveDist = 0f;
            // Tracks only the entity with the largest LinkDistance, the one farthest along the
            // link; on an empty link mayMove stays false, so a still queue can build intensity.
            foreach (Entity ent in m_Que.EntryLink.Entities())
            {
                if (ent.LinkDistance() > mayMoveDist)
                {
                    mayMoveDist = ent.LinkDistance();
                    mayMove = ent.IsMoving();
                }
            }

            int queStackCount = m_Que.WaitCount();

            // Example: with min 3 and max 8 (span 5), 6 waiting behind a stopped front entity
            // gives (6-3)/5 = 0.6; 10 waiting gives 1.4, which is capped to 1.
            if ((queStackCount > m_PopulationMin) && (!mayMove))
            {
                m_TargetIntensity = (queStackCount - m_PopulationMin) / m_PopulationSpan;
                if (m_TargetIntensity>1f)
                    m_TargetIntensity = 1f;
            }
            else
            {
                m_TargetIntensity = 0f;
            }

            // Rate 5 per second: with dt 0.02 the intensity closes 10% of the gap each frame.
            m_Intensity = m_Intensity + (m_TargetIntensity-m_Intensity) * 5f * fDeltaTime;
            if (m_Intensity < 0.01f)
            {
                m_Intensity = 0f;
            }

            // Ages active rings; once a ring passes TimeMax it turns inactive and stays in the
            // pool for reuse.
            foreach (FeedbackLCRing ring in m_Rings)
            {
                if (ring.Active)
                {
                    ring.Time += fDeltaTime;
                    if (ring.Time > ring.TimeMax)
                    {
                        ring.Active = false;
                    }
                }
            }
            
            base.Update(fDeltaTime, mngr);
        }

        /// <summary>
        /// Reuses the first inactive ring or appends a new one; the ring follows the queued
        /// entities rather than a fixed point.
        /// </summary>
        private void AddRing(float time, float size)
        {
            foreach (FeedbackLCRing ring in m_Rings)
            {
                if (!ring.Active)
                {
                    ring.Positional = false;
                    ring.Active = true;
                    ring.TimeMax = time;
                    ring.Time = 0f;
                    ring.Size = size;
                    return;
                }
            }

            FeedbackLCRing newRing = new FeedbackLCRing();
            newRing.Positional = false;
            newRing.Active = true;
            newRing.TimeMax = time;
            newRing.Time = 0f;
            newRing.Size = size;
            m_Rings.Add(newRing);
        }

        /// <summary>
        /// Same as AddRing, but the ring is fixed at a world position and is drawn as a red quad
        /// and in the off-screen marker.
        /// </summary>
        private void AddRingPos(float time, float size, Vector2 Pos)
        {
            foreach (FeedbackLCRing ring in m_Rings)
            {
                if (!ring.Active)
                {
                    ring.Positional = true;
                    ring.Pos = Pos;
                    ring.Active = true;
                    ring.TimeMax = time;
                    ring.Time = 0f;
                    ring.Size = size;
                    return;
                }
            }

            FeedbackLCRing newRing = new FeedbackLCRing();
            newRing.Positional = true;
            newRing.Pos = Pos;
            newRing.Active = true;
            newRing.TimeMax = time;
            newRing.Time = 0f;
            newRing.Size = size;
            m_Rings.Add(newRing);
        }

        public override void Draw(EntityDraw sink)
        {

            foreach (FeedbackLCRing ring in m_Rings)
            {
                // Progress through the ring's life, from 0 to 1.
                float mod = ring.Time / ring.TimeMax;

                if (ring.Active)
                {
                    if (!ring.Positional)
                    {
                        // Weight rises 0.2 per entity in the order Entities() returns them: 0.4,
                        // 0.6, 0.8, then 1 for the rest, scaling both pulse size and alpha.
                        float r = 0.2f;
                        foreach (Entity ent in m_Que.EntryLink.Entities())
                        {
                            r = r + 0.2f;
                            if (r > 1f)
                                r = 1f;
                            ent.DrawAlt(sink, ring.Size * mod * r, (1f - mod) * r);
                        }
                    }
                    else
                    {
                        // The red quad grows from 0.2 times Size and fades out as progress reaches
                        // 1.
                        sink.AddBucketQuad(ring.Pos, new Vector2(0, 1), ring.Size * (mod + 0.2f), EntityDrawType.RedRing, new Color(1f, 0f, 0f, 1f - mod));
                    }
                    
                }
            }

            base.Draw(sink);
        }


        public override void Draw(SpriteBatch batch, Camera Cam, bool Bloom)
        {
            // World-space midpoint of the entry link; only X and Y are used.
            Vector2 pos3 = m_Que.EntryLink.m_Curve.GetPoint(0.5f);

            // Draw offscreen markers

            if (m_Alpha > 0.001f &&
                FeedbackOffscreen.OffscreenTest(new Vector2(0f, 0f), pos3, 
                                                m_FieldShift,
                                                Cam, out Vector2 frome, out Vector2 dire, out float dist) == true)
            {

                float r = (float)(System.Math.Atan2(dire.Y, dire.X) + MathHelper.PiOver2);
                Rectangle sourceRect;

                // The pointer sits 32 pixels inside the edge, or 48 with m_ShiftIn.
                frome -= dire * 32f;


                if (m_ShiftIn)
                {
                    frome -= dire * 16f;
                }

                float m = MathsHelp.Min(dist / 32f, 1f);

                // Half strength, scaled by distance past the edge and halved again for bloom; for
                // example, m_Alpha 1 at distance 16 gives 0.25, or 0.125 with bloom.
                float alph = m_Alpha * 0.5f * m;
                if (Bloom)
                    alph *= 0.5f;

                batch.Draw(m_OffScreen, frome,
                            new Microsoft.Xna.Framework.Rectangle?(new Rectangle(0, 0, 128, 128)),
                            new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, alph), r,
                            new Vector2(64f, 64f), 1f, SpriteEffects.None, 0.0f);

                sourceRect = new Rectangle(0, 0, m_TextureRing.Width, m_TextureRing.Height);

                // Moves back 32 pixels toward the edge, so the rings centre there rather than on
                // the pointer.
                frome += dire * 32f;

                float mod;

                foreach (FeedbackLCRing ring in m_Rings)
                {
                    mod = ring.Time / ring.TimeMax;

                    // Only the danger rings are shown off screen, scaling from 0.2 to 1.2 and
                    // fading as they age.
                    if (ring.Active && ring.Positional)
                    {
                        batch.Draw(m_TextureRing, frome,
                                    new Microsoft.Xna.Framework.Rectangle?(sourceRect),
                                    new Microsoft.Xna.Framework.Graphics.Color(1f, 0f, 0f, 1f - mod), 0f,
                                    new Vector2(128f, 128f), (mod + 0.2f) * 1f, SpriteEffects.None, 0.0f);
                    }
                }
            }
            base.Draw(batch, Cam, Bloom);
        }
    }
}
