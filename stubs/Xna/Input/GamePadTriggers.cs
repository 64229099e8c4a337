// Stand-in for XNA Framework 3.1: GamePadTriggers.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadTriggers
    {
        float m_Left;
        float m_Right;

        //! each trigger is clamped to 0..1
        public GamePadTriggers(float leftTrigger, float rightTrigger)
        {
            m_Left = Math.Clamp(leftTrigger, 0.0f, 1.0f);
            m_Right = Math.Clamp(rightTrigger, 0.0f, 1.0f);
        }

        public float Left { get { return m_Left; } }
        public float Right { get { return m_Right; } }
    }
}
