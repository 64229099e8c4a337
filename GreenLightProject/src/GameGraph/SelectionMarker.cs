/*
 * Animates a small group of selection markers that chase a target position and are drawn as
 * oriented quads into an EntityDraw sink. The constructor builds a generic marker and a slot
 * marker, plus a controller-slot marker in multi mode. SetTarget moves the goal and jolts each
 * marker's velocity, and Update steps position, direction and spin angle each frame. Draw fades
 * each marker in as it nears the goal. The single m_Color is shared by all markers, and Draw
 * rewrites its alpha for each one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GreenLightProject.GameGraph
{
    /// <summary>
    /// Per-marker motion state. TimeAcc is the spin angle in radians used by MarkerRotate.Rotate,
    /// and it advances by TimeScale per second.
    /// </summary>
    class MarkerEntry
    {
        public EntityDrawType Type;
        public Vector2 Position;
        public Vector2 Direction;
        public Vector2 Velocity;
        public float MoveFraction;
        public float TimeAcc;
        public float TimeScale;
        public float Size;
        public float Speed;
        public MarkerRotate Rotate;
    }
    //Selection UI
    class SelectionMarker
    {
        /// <summary>
        /// Entries in build order; Update and Draw walk them in this order.
        /// </summary>
        List<MarkerEntry> m_Markers;
        Vector2 m_PositionTarget;
        Vector2 m_DirectionTarget;
        Random m_Random;
        Color m_Color;
        public SelectionMarker(Color col, int Slot, bool MultiMode)
        {
            m_Color = col;
            m_Markers = new List<MarkerEntry>();
            m_Random = new Random();
            m_PositionTarget = new Vector2(0,0);

            //Gen
            {
                MarkerEntry M = new MarkerEntry();
                M.Type = EntityDrawType.TLSelectionGen;
                M.Position = new Vector2(0, 0);
                M.Direction = new Vector2(1, 0);
                M.Velocity = new Vector2(0, 0);
                // Spring stiffness is drawn uniformly from [5, 10), so each marker's velocity
                // spring differs slightly.
                M.Speed = (float)m_Random.NextDouble() * 5.0f + 5.0f;
				M.TimeScale = -0.5f;
                M.TimeAcc = 0.0f;
                M.MoveFraction = 0.0f;
                M.Size = 1.0f;
                M.Rotate = MarkerRotate.Direction;

                m_Markers.Add(M);
            }

            {
                MarkerEntry M = new MarkerEntry();
                // Slot offsets the draw type, so consecutive slot values must map to consecutive
                // enum members after TLSelection0.
                M.Type = EntityDrawType.TLSelection0 + Slot;
                M.Position = new Vector2(0, 0);
                M.Direction = new Vector2(1, 0);
                M.Velocity = new Vector2(0, 0);
                M.Speed = (float)m_Random.NextDouble() * 5.0f + 5.0f;
				M.TimeScale = -0.5f;
                M.TimeAcc = 0.0f;
                M.MoveFraction = 0.0f;
                M.Size = 1.0f;
                M.Rotate = MarkerRotate.Rotate;

                m_Markers.Add(M);
            }

            if(MultiMode)
            {
                MarkerEntry M = new MarkerEntry();
                // Follows the same offset rule as the slot marker, but counts from CtrlSlot0.
                M.Type = EntityDrawType.CtrlSlot0 + Slot;
                M.Position = new Vector2(0, 0);
                M.Direction = new Vector2(1, 0);
                M.Velocity = new Vector2(0, 0);
                M.Speed = (float)m_Random.NextDouble() * 5.0f + 5.0f;
				M.TimeScale = -0.5f;
                M.TimeAcc = 0.0f;
                M.MoveFraction = 0.0f;
                M.Size = 1.0f;

                M.Rotate = MarkerRotate.Screen;
                m_Markers.Add(M);
            }
        }

        public void SetTarget(Vector2 pos, Vector2 dir)
        {
            foreach (MarkerEntry M in m_Markers)
            {
                // Adds a random kick in [-2, 2) on each axis so the markers scatter before
                // settling. Direction snaps to the new value at once.
                M.Velocity += new Vector2((float)m_Random.NextDouble() * 4.0f - 2.0f, (float)m_Random.NextDouble() * 4.0f - 2.0f );
                M.Direction = dir;
            }

            m_PositionTarget = pos;
            m_DirectionTarget = dir;
        }

        public void Update(float fDeltaTime, Vector2 Dir)
        {
            m_DirectionTarget = Dir;
            foreach (MarkerEntry M in m_Markers)
            {
                // With TimeScale -0.5, the angle falls by 0.5 radians per second, so a full turn
                // takes about 12.6 seconds.
                M.TimeAcc += fDeltaTime * M.TimeScale;
                Vector2 Diff = m_PositionTarget - M.Position;
                // Velocity acts as a damped spring: acceleration is the offset times Speed, and
                // 2.5 per second of the velocity bleeds away each step.
                M.Velocity += Diff * M.Speed * fDeltaTime;
                M.Velocity -= M.Velocity * 2.5f * fDeltaTime;

                // MoveFraction blends the spring velocity with a direct pull of ten times the
                // offset. Every marker built here has MoveFraction 0, so with a 0.5 offset and a
                // 1/60 s step a marker moves about 0.083 toward the target.
                Vector2 Cummulative = M.MoveFraction * M.Velocity + (1.0f-M.MoveFraction) * Diff * 10.0f;
                M.Position += Cummulative * fDeltaTime;
            
                Diff = m_DirectionTarget - M.Direction;
                M.Direction += Diff * fDeltaTime * 16.0f;
                M.Direction.Normalize();
                M.Direction = m_DirectionTarget;
            }
        }

        public void Draw(EntityDraw sink, Matrix WorldToLocal)
        {
            foreach (MarkerEntry M in m_Markers)
            {
                Vector2 Diff = m_PositionTarget - M.Position;
                // Alpha is 255 * (1 - min(2d, 1))^2 for distance d. It is opaque on the target and
                // zero at 0.5 or more; at d = 0.25 it is 255 * 0.25, which the byte cast makes 63.
                float DistanceScalar = Diff.Length() * 2.0f;
                if (DistanceScalar > 1.0f)
                    DistanceScalar = 1.0f;
                DistanceScalar = 1 - DistanceScalar;
                DistanceScalar *= DistanceScalar;
                Vector2 Dir = new Vector2(0, 0);
                m_Color.A = (byte)(255.0f * DistanceScalar);
                switch (M.Rotate)
                {
                    case MarkerRotate.Rotate:
                        // Spins the quad by the accumulated angle, independent of its movement.
                        Dir = new Vector2((float)Math.Cos(M.TimeAcc), (float)Math.Sin(M.TimeAcc));
                        break;
                    case MarkerRotate.Direction:
                        Dir = M.Direction;
                        break;
                    case MarkerRotate.Screen:
                        // Transforms the unit Z axis by WorldToLocal and uses its X and Z parts as
                        // the quad's facing.
                        Vector3 VD = new Vector3(0, 0, 1.0f);
                        VD = Vector3.TransformNormal(VD, WorldToLocal);
                        Dir = new Vector2(VD.X, VD.Z);
                        break;
                }

                // Passes 0.3 times the marker's Size as the quad size.
                sink.AddBucketQuad(M.Position, Dir, 0.3f * M.Size,
                    M.Type, m_Color);
            }
        }

    }
}
