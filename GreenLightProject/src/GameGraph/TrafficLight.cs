/*
 * Wraps a game node as a switchable traffic light. It tracks the node's green entrance direction
 * and a candidate direction to switch to, turns the green entrance on request, and draws the light
 * and its selection marker.
 */
using LorvoTec;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using GreenLightProject.GameStates;

namespace GreenLightProject.GameGraph
{
    class TrafficLight
    {
        /// <summary>
        /// Counts switches across all lights; when the count reaches exactly four, the competence
        /// level is raised once.
        /// </summary>
        public static int TotalSwitchCount = 0;
        public static int TotalSwitchCountReverse = 0;

        private bool m_Active;
        private GameNode m_Node;

        private Vector2 m_Direction;
        /// <summary>
        /// Candidate for the new green direction, kept as Right2D of the current direction and
        /// recomputed after every switch.
        /// </summary>
        private Vector2 m_SelectedDir;

        public TrafficLight(GameNode Node)
        {
            m_Node = Node;
            m_Direction = m_Node.GreenEntrance().Direction;
            m_SelectedDir = MatrixHelp.Right2D(m_Direction);
            m_Active = true;
        }

        public void SetActive(bool Flag)
        {
            m_Active = Flag;
        }

        public bool IsActive()
        {
            return m_Active;
        }

        public Vector2 Position() { return m_Node.Position(); }
        public int NodeID() { return m_Node.ID(); }

        public void Update(float fDeltaTime)
        {
        }

        public void OnSelected()
        {
            m_SelectedDir = MatrixHelp.Right2D(m_Direction);
        }

        public void OnUnSelected()
        {
        }

        public void SwitchLights()
        {
            ++TotalSwitchCount;

            if (TotalSwitchCount == 4)
            {
                GameProfile.UpgradeCompetenceLevel(2);
            }

            // If the node rejects the candidate, the green entrance is set to the opposite of the
            // current direction instead.
            if (!m_Node.SetGreenEntrance(m_SelectedDir))
            {
                m_SelectedDir = -m_Direction;
                m_Node.SetGreenEntrance(m_SelectedDir);
            }
            m_Direction = m_Node.GreenEntrance().Direction;
            m_SelectedDir = MatrixHelp.Right2D(m_Direction);
        }

        public void SwitchLightsReverse()
        {
            // Tries the direction opposite the candidate, with the same fallback; this path does
            // not add to TotalSwitchCount.
            if (!m_Node.SetGreenEntrance(-m_SelectedDir))
            {
                m_SelectedDir = -m_Direction;
                m_Node.SetGreenEntrance(m_SelectedDir);
            }
            m_Direction = m_Node.GreenEntrance().Direction;
            m_SelectedDir = MatrixHelp.Right2D(m_Direction);
        }

        public Vector2 Direction()
        {
            return m_Direction;
        }

        /// <summary>
        /// Both quads are drawn at size 0.3, facing the negated direction.
        /// </summary>
        public void Draw(EntityDraw sink)
        {
            // draw
            sink.AddBucketQuad(m_Node.Position(), -m_Direction, 0.3f, EntityDrawType.TrafficLight, Color.White);
        }

        public void DrawSelected(EntityDraw sink)
        {
            // draw
            sink.AddBucketQuad(m_Node.Position(), -m_SelectedDir, 0.3f, EntityDrawType.TLSelection0, Color.White);
        }
    }
}
