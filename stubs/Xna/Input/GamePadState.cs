// Stand-in for XNA Framework 3.1: GamePadState (a constructed state is connected; default is not).
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadState
    {
        Buttons m_Buttons;
        GamePadThumbSticks m_ThumbSticks;
        bool m_IsConnected;

        //! the right stick and the triggers are not kept: the project reads neither
        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            m_ThumbSticks = new GamePadThumbSticks(leftThumbStick);
            m_Buttons = 0;
            foreach (Buttons b in buttons)
            {
                m_Buttons |= b;
            }
            m_IsConnected = true;
        }

        public bool IsConnected { get { return m_IsConnected; } }
        public GamePadButtons Buttons { get { return new GamePadButtons(m_Buttons); } }
        public GamePadThumbSticks ThumbSticks { get { return m_ThumbSticks; } }

        //! true when every button in the set is down
        public bool IsButtonDown(Buttons button)
        {
            return (m_Buttons & button) == button;
        }
    }
}
