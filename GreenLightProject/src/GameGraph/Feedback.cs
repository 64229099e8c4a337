/*
 * Collects per-frame warning and danger requests and turns them into timed audio cues. It also
 * keeps a list of feedback markers that it updates and draws in filtered passes. Callers raise
 * SoundEffect during a frame. FeedbackManager.Update then plays cues whenever the sound timer
 * completes, runs the danger countdown, clears the requests and updates every registered Feedback.
 * Feedback subclasses override empty virtual hooks, and their Bloom and AfterHud flags decide
 * which manager draw pass includes them. The two link subclasses draw an icon quad at the midpoint
 * of a GameNodeLink curve.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace GreenLightProject.GameGraph
{
    class Feedback
    {
        /// <summary>
        /// Read by FeedbackManager.Draw(EntityDraw, ...): when that pass runs with Bloom set, only
        /// feedbacks with this flag set are drawn.
        /// </summary>
        public bool Bloom;
        /// <summary>
        /// Compared with the AfterHud argument of FeedbackManager.Draw(SpriteBatch, ...), so a
        /// feedback is drawn only in the sprite pass whose argument equals this flag.
        /// </summary>
        public bool AfterHud;

        public Feedback()
        {
            Bloom = false;
            AfterHud = false;
        }

        /// <summary>
        /// Called by FeedbackManager.Update on each unsuspended frame after the sound requests have
        /// been cleared, so a SoundEffect call made from here is acted on in the next frame's
        /// Update.
        /// </summary>
        public virtual void Update(float fDeltaTime, FeedbackManager mngr)
        {

        }

        public virtual void Draw(SpriteBatch batch, Camera Cam, bool Bloom)
        {

        }
        public virtual void Draw(EntityDraw sink)
        {

        }
    }

    class FeedbackManager
    {
        private List<Feedback> m_Feedbacks;

        /// <summary>
        /// Latched by SoundEffect and cleared at the end of Update, so a warning or danger lasts
        /// only while callers keep requesting it every frame.
        /// </summary>
        private bool m_PlayWarning;
        private bool m_PlayDanger;

        /// <summary>
        /// True only for the Update in which a danger cue was started; reset to false on every
        /// unsuspended Update before the cue check.
        /// </summary>
        private bool m_DangerSignaled;
        
        private bool m_DangerTime;

        /// <summary>
        /// Sets the cue rhythm: each time it finishes it is replaced by a new timer, and one round
        /// of cues plays per completion.
        /// </summary>
        private Timer m_SoundTimer;
        /// <summary>
        /// Advances only while danger is requested on consecutive updates; any update without a
        /// danger request replaces it with a fresh timer.
        /// </summary>
        private Timer m_DangerTimer;

        private bool m_Suspended;
        private int m_SoundPan;

        private float m_DangerFraction;


        public FeedbackManager()
        {
            m_Feedbacks = new List<Feedback>();
            m_SoundTimer = new Timer(1); 
            m_DangerTimer = new Timer(10);
            m_DangerSignaled = false;
            m_Suspended = false;
            m_SoundPan = 0;
            m_DangerFraction = 0.0f;
        }

        public void SetSuspend(bool Flag)
        {
            m_Suspended = Flag;
        }

        public void SetSoundPan(int Pan)
        {
            m_SoundPan = Pan;
        }

        public bool DangerSignaled()
        {
            return m_DangerSignaled;
        }

        /// <summary>
        /// Becomes true once danger has been requested on consecutive updates for long enough that
        /// the danger timer finishes; a single update without danger restarts the countdown.
        /// </summary>
        public bool DangerFail()
        {
            if (m_DangerTime && m_DangerTimer.IsFinished())
                return true;
            return false;
        }

        public float DangerTimeLeft()
        {
            if (m_DangerTime == false)
                return 0.0f;
            return m_DangerTimer.TimeLeft();
        }

        /// <summary>
        /// Progress of the cue timer, which restarts at each cue round, so the value cycles once
        /// per cue interval.
        /// </summary>
        public float DangerPulse()
        {
            return m_SoundTimer.Progress();
        }

        /// <summary>
        /// Danger requests are ORed in, and warning requests keep the largest intensity. Example:
        /// calls with 0.3, then 0.7, then 0.5 in one frame leave a Fraction of 0.7. A danger
        /// request leaves the fraction untouched.
        /// </summary>
        public void SoundEffect(bool Danger, float Intesity)
        {
            m_PlayDanger = m_PlayDanger || Danger;

            if (Danger == false)
            {
                m_PlayWarning = true;
                if (Intesity > m_DangerFraction)
                    m_DangerFraction = Intesity;
            }
        }

        public void AddFeedback(Feedback f)
        {
            m_Feedbacks.Add(f);
        }
        public void RemoveFeedback(Feedback f)
        {
            m_Feedbacks.Remove(f);
        }

        public void Update(float fDeltaTime)
        {
            // While suspended nothing advances and the latched requests are not cleared, so they
            // are still pending when updates resume.
            if (m_Suspended)
                return;

            m_SoundTimer.Update(fDeltaTime);
            if (m_PlayDanger)
            {
                m_DangerTime = true;
                m_DangerTimer.Update(fDeltaTime);
            }
            else
            {
                m_DangerTime = false;
                m_DangerTimer = new Timer(10);
            }

            m_DangerSignaled = false;
            if (m_SoundTimer.IsFinished())
            {
                m_SoundTimer = new Timer(1.0f);
                if (m_PlayDanger)
                {
                    Cue TicCue = AudioManager.GetInstance().PlayFXCuePan("Danger3", m_SoundPan);
                    // Pitch rises with time spent in danger: half the elapsed danger time, capped
                    // at 5. Example: an elapsed time of 4 gives 2, and 12 gives 5.
                    float fTime = (m_DangerTimer.TimeElapsed() * 0.5f);
                    if (fTime > 5.0f)
                        fTime = 5.0f;

                    TicCue.SetVariable("CueOutPitch", fTime);
                    m_DangerSignaled = true;
                }
                if (m_PlayWarning)
                {
                    Cue PreTicCue = AudioManager.GetInstance().PlayFXCuePan("Danger", m_SoundPan);
                    PreTicCue.SetVariable("Fraction", m_DangerFraction);
                }
            }

            // Clearing here makes every request last a single update; feedbacks updated below can
            // raise new requests for the next frame.
            m_PlayDanger = false;
            m_PlayWarning = false;
            m_DangerFraction = 0.0f;

            foreach (Feedback f in m_Feedbacks)
            {
                f.Update(fDeltaTime, this);
            }
        }

        public void Draw(SpriteBatch batch, Camera Cam, bool AfterHud, bool Bloom)
        {
            if (m_Suspended)
                return;

            foreach (Feedback f in m_Feedbacks)
            {
                if (AfterHud == f.AfterHud)
                {
                    f.Draw(batch, Cam, Bloom);
                }
            }
        }

        /// <summary>
        /// With Bloom set, only feedbacks flagged Bloom are drawn; otherwise every feedback is
        /// drawn.
        /// </summary>
        public void Draw(EntityDraw sink, bool Bloom, bool AfterHud)
        {
            if (m_Suspended)
                return;

            foreach (Feedback f in m_Feedbacks)
            {
                if (Bloom)
                {
                    if (f.Bloom == true)
                    {
                        f.Draw(sink);
                    }
                }
                else
                {
                    f.Draw(sink);
                }
            }
        }

    }

    class FeedbackLinkDisabled : Feedback
    {
        private GameNodeLink m_Link;
        public GameNodeLink Link { get { return m_Link; } }
        
        public FeedbackLinkDisabled(GameNodeLink Link)
        {
            m_Link = Link;
        }

        public override void Update(float fDeltaTime, FeedbackManager mngr)
        {

        }

        public override void Draw(SpriteBatch batch, Camera Cam, bool Bloom)
        {

        }
        public override void Draw(EntityDraw sink)
        {
            // The icon sits at curve parameter 0.5 and is oriented by the tangent there.
            Vector2 vPos = m_Link.m_Curve.GetPoint(0.5f);
            Vector2 vNorm = m_Link.m_Curve.GetTangent(0.5f);
            sink.AddBucketQuad(vPos, vNorm, 0.1f, EntityDrawType.NoEntry, Color.White);
        }

    }

    class FeedbackLinkHospital : Feedback
    {
        private GameNodeLink m_Link;
        
        public FeedbackLinkHospital(GameNodeLink Link)
        {
            m_Link = Link;
            // Flagged for bloom so that the bloom pass of FeedbackManager.Draw(EntityDraw, ...)
            // includes this marker, unlike the disabled-link marker.
            this.Bloom = true;
        }

        public override void Update(float fDeltaTime, FeedbackManager mngr)
        {

        }

        public override void Draw(SpriteBatch batch, Camera Cam, bool Bloom)
        {

        }
        public override void Draw(EntityDraw sink)
        {
            Vector2 vPos = m_Link.m_Curve.GetPoint(0.5f);
            Vector2 vNorm = m_Link.m_Curve.GetTangent(0.5f);
            sink.AddBucketQuad(vPos, vNorm, 0.1f, EntityDrawType.Hospital, Color.White);
        }

    }

    class FeedbackLCRing
    {
        public bool Active;
        public bool Positional;
        public float Time;
        public Vector2 Pos;
        public float TimeMax;
        public float Size;
    }

}
