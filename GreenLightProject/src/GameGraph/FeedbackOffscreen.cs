/*
 * Draws a screen-edge marker that points toward a fixed world position whenever that position
 * projects outside a 600 by 600 box centred on the viewport. OffscreenTest projects the target and
 * a reference centre with Camera.WorldToClip, then clips the ray from the projected centre toward
 * the target against the box, giving the marker point, a unit direction and the distance left
 * beyond the edge. Draw runs this test every frame and records in m_WasIn whether the marker was
 * shown. Update then eases m_Alpha toward 1 or 0 from that flag, so the fade lags one frame behind
 * Draw. FeedbackQueueCondition reuses the static test for its own pointer.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LorvoTec;
using GreenLightProject.GameGraph;


namespace GreenLightProject.GameGraph
{
    class FeedbackOffscreen : Feedback
    {
        /// <summary>
        /// World position on the ground plane: X maps to world X and Y maps to world Z when it is
        /// projected.
        /// </summary>
        private Vector2 m_Position;
        /// <summary>
        /// Group index handed to GameProfile.GroupColor to tint the icon.
        /// </summary>
        private int m_CarColour;
        private Texture2D m_CarIcon;
        private Texture2D m_OffScreen;

        private Effect m_GrayShader;

        /// <summary>
        /// Fade level that multiplies the icon's alpha; only Update changes it.
        /// </summary>
        private float m_Alpha;
        /// <summary>
        /// Written by Draw and read by the next Update to choose the fade target.
        /// </summary>
        private bool m_WasIn;

        /// <summary>
        /// When true, Draw pulls the icon a further 16 pixels inward from the edge.
        /// </summary>
        public bool m_ShiftIn = false;

        /// <summary>
        /// Added to the viewport centre before the box is built, which moves the region that counts
        /// as on screen.
        /// </summary>
        public Vector2 m_FieldShift = new Vector2(0f, 0f);


        public FeedbackOffscreen(Vector2 Pos, int CarColour)
        {
            m_Alpha = 0f;
            AfterHud = true;
            m_WasIn = false;
            m_Position = Pos; m_CarColour = CarColour;
            m_ShiftIn = false;
            m_CarIcon = TextureManager.GetInstance().Texture("Textures\\edge_marker_destinations");
            m_OffScreen = TextureManager.GetInstance().Texture("Textures\\OffScreenPointer");

            m_GrayShader = ShaderManager.GetInstance().Shader("Shaders\\GraySprite");
        }

        public override void Update(float fDeltaTime, FeedbackManager mngr)
        {
            // Exponential ease: each update closes (target - alpha) * dt of the gap, so with dt
            // 0.1 the alpha rises 0, 0.1, 0.19 and so on toward 1 without overshooting while dt
            // stays below 1.
            float target = 0f;
            if (m_WasIn)
                target = 1f;
            float accel = target - m_Alpha;
            m_Alpha = m_Alpha + accel * fDeltaTime;
        }

        /// <summary>
        /// Returns true when the projected Position lies outside the box; pos2D is then the point
        /// where the ray from the projected centre meets the box, dir2D is its unit direction and
        /// DistOut is the ray length left past that point. On false, DistOut is 0 and both pos2D
        /// and dir2D receive the unprojected Position.
        /// </summary>
        public static bool OffscreenTest(Vector2 centre, Vector2 Position,Vector2 FieldSift, Camera Cam, 
            out Vector2 pos2D, out Vector2 dir2D, out float DistOut)
        {
            // The box has a fixed size in the units WorldToClip returns and does not scale with
            // the viewport.
            const float width = 600;
            const float height = 600;

            Vector3 pos3 = new Vector3(Position.X, 0f, Position.Y);
            Vector2 pos2 = Cam.WorldToClip(pos3);

            {
                Vector3 cent3 = new Vector3(centre.X, 0f, centre.Y);
                Vector2 cent2 = Cam.WorldToClip(cent3);

                Vector2 TopLeft = new Vector2((float)Cam.Viewport.X, (float)Cam.Viewport.Y);

                Vector2 WinSize = new Vector2((float)Cam.Viewport.Width, (float)Cam.Viewport.Height);
                Vector2 WinCentre = TopLeft + WinSize * 0.5f + FieldSift;
                Vector2 Siz = new Vector2(width, height);

                Bounds2D sizeBounds = new Bounds2D(WinCentre - Siz * 0.5f, WinCentre + Siz * 0.5f);

                if (!sizeBounds.IsInside(pos2))
                {
                    Vector2 distMax = cent2;        // Where we're heading from

                    // Per-axis distances from the projected centre to the max and min sides; they
                    // become the numerators when the ray is intersected with each side.
                    Vector2 distMin = sizeBounds.Max - cent2;
                    Vector2 distMinB = cent2 - sizeBounds.Min;

                    Vector2 velocity = pos2 - distMax;
                    DistOut = velocity.Length();
                    velocity = velocity / DistOut;
                    // The 10000 default leaves an axis out of the intersection when the ray runs
                    // almost parallel to it, that is, when its component is within epsilon of
                    // zero.
                    float tMin = 10000.0f;
                    float tMax = 10000.0f;
                    float epsilon = 0.0001f;

                    // For each axis, choose the side the ray heads toward and find the ray length
                    // needed to reach it.
                    if (velocity.X > epsilon)
                    {
                        tMin = distMin.X / velocity.X;
                    }
                    if (velocity.X < -epsilon)
                    {
                        tMin = distMinB.X / (-velocity.X);
                    }

                    if (velocity.Y > epsilon)
                    {
                        tMax = distMin.Y / velocity.Y;
                    }
                    if (velocity.Y < -epsilon)
                    {
                        tMax = distMinB.Y / (-velocity.Y);
                    }

                    // The nearer side is hit first. For example, with the centre at (0,0), a box
                    // from (-300,-300) to (300,300) and the target at (600,300), the direction is
                    // (0.894,0.447) and the length is 670.8; tMin is 335.4 and tMax is 671, so
                    // pos2D is (300,150) and DistOut is 335.4.
                    if (tMin > tMax)
                    {
                        tMin = tMax;
                    }

                    pos2D = distMax + velocity * tMin;
                    dir2D = velocity;
                    DistOut = DistOut - tMin;

                    return true;
                }
                else
                {
                    DistOut = 0f;
                    pos2D = dir2D = Position;
                    return false;
                }
            }
        }


        public override void Draw(SpriteBatch batch, Camera Cam, bool Bloom)
        {
            // Cleared every frame, so the flag reflects only the current frame.
            m_WasIn = false;

            // The world origin is the reference centre, so the marker points along the line from
            // the projected origin to the target.
            if (OffscreenTest(new Vector2(0f,0f),m_Position, m_FieldShift, Cam,out Vector2 pos2D,out Vector2 dir2D,out float dist))
            {
                // Steps 16 pixels back inside along the ray so the 64-pixel icon is not cut off at
                // the edge.
                pos2D = pos2D - dir2D * 16f;

                if (m_ShiftIn)
                {
                    pos2D = pos2D - dir2D * 16f;
                }

                Vector4 cole = GameProfile.GroupColor(m_CarColour);
                // Fades in with the distance past the edge: 16 gives 0.5, and 32 or more gives
                // full, scaled by m_Alpha.
                cole.W = m_Alpha * MathsHelp.Min(dist / 32f, 1f);

                if (Bloom)
                    cole.W = cole.W * 0.5f;

                m_WasIn = true;

                // Rotation is the direction's angle plus a quarter turn, applied about the icon
                // centre set by the 32,32 origin.
                float r = (float)(System.Math.Atan2(dir2D.Y, dir2D.X) + MathHelper.PiOver2);
                Rectangle sourceRect = new Rectangle(0, 0, 64, 64);

                {
                    // The caller's batch is ended and reopened in Immediate mode so this one
                    // sprite is drawn inside the gray shader pass; it is then reopened with
                    // default settings so the batch is still open on return, as it was on entry.
                    batch.End();
                    batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                    m_GrayShader.Begin();
                    m_GrayShader.CurrentTechnique.Passes[0].Begin();

                    batch.Draw(m_CarIcon, pos2D,
                                        new Microsoft.Xna.Framework.Rectangle?(sourceRect),
                                        new Microsoft.Xna.Framework.Graphics.Color(cole), r,
                                        new Vector2(32f, 32f), 1f, SpriteEffects.None, 0.0f);

                    m_GrayShader.CurrentTechnique.Passes[0].End();
                    m_GrayShader.End();
                    batch.End();
                    batch.Begin();
                }


            }
        }

        /// <summary>
        /// No world-space drawing; the marker is only a screen sprite.
        /// </summary>
        public override void Draw(EntityDraw sink)
        {

        }

    }
}
