// Stand-in for XNA Framework 3.1: GamePadThumbSticks.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadThumbSticks
    {
        Vector2 m_Left;
        Vector2 m_Right;

        //! each axis is clamped to -1..1
        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick)
        {
            m_Left = Clamp(leftThumbstick);
            m_Right = Clamp(rightThumbstick);
        }

        public Vector2 Left { get { return m_Left; } }
        public Vector2 Right { get { return m_Right; } }

        static Vector2 Clamp(Vector2 v)
        {
            return new Vector2(Math.Clamp(v.X, -1.0f, 1.0f), Math.Clamp(v.Y, -1.0f, 1.0f));
        }
    }
}
