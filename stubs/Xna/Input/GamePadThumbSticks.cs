// Stand-in for XNA Framework 3.1: GamePadThumbSticks (the left stick; the project reads no other).
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadThumbSticks
    {
        Vector2 m_Left;

        internal GamePadThumbSticks(Vector2 leftThumbstick)
        {
            m_Left = leftThumbstick;
        }

        public Vector2 Left { get { return m_Left; } }
    }
}
