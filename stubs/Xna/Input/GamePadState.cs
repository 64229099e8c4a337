// Stand-in for XNA Framework 3.1: GamePadState (a constructed state is connected; default is not).
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadState
    {
        //! a stick or trigger past this counts as its digital button
        const float DigitalThreshold = 0.5f;

        Buttons m_Buttons;
        GamePadThumbSticks m_ThumbSticks;
        GamePadTriggers m_Triggers;
        bool m_IsConnected;

        public GamePadState(GamePadThumbSticks thumbSticks, GamePadTriggers triggers, GamePadButtons buttons, GamePadDPad dPad)
        {
            m_ThumbSticks = thumbSticks;
            m_Triggers = triggers;
            m_Buttons = buttons.m_Buttons & ~(Input.Buttons.DPadUp | Input.Buttons.DPadDown | Input.Buttons.DPadLeft | Input.Buttons.DPadRight);
            if (dPad.Up == ButtonState.Pressed) m_Buttons |= Input.Buttons.DPadUp;
            if (dPad.Down == ButtonState.Pressed) m_Buttons |= Input.Buttons.DPadDown;
            if (dPad.Left == ButtonState.Pressed) m_Buttons |= Input.Buttons.DPadLeft;
            if (dPad.Right == ButtonState.Pressed) m_Buttons |= Input.Buttons.DPadRight;
            m_IsConnected = true;
            PacketNumber = 0;
        }

        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            m_ThumbSticks = new GamePadThumbSticks(leftThumbStick, rightThumbStick);
            m_Triggers = new GamePadTriggers(leftTrigger, rightTrigger);
            m_Buttons = 0;
            foreach (Buttons b in buttons)
            {
                m_Buttons |= b;
            }
            m_IsConnected = true;
            PacketNumber = 0;
        }

        public bool IsConnected { get { return m_IsConnected; } }
        public int PacketNumber { get; internal set; }
        public GamePadButtons Buttons { get { return new GamePadButtons(m_Buttons); } }
        public GamePadThumbSticks ThumbSticks { get { return m_ThumbSticks; } }
        public GamePadTriggers Triggers { get { return m_Triggers; } }

        public GamePadDPad DPad
        {
            get
            {
                return new GamePadDPad(Get(Input.Buttons.DPadUp), Get(Input.Buttons.DPadDown),
                                       Get(Input.Buttons.DPadLeft), Get(Input.Buttons.DPadRight));
            }
        }

        //! true when every button in the set is down; sticks and triggers count as their digital buttons
        public bool IsButtonDown(Buttons button)
        {
            return (AllDown() & button) == button;
        }

        public bool IsButtonUp(Buttons button)
        {
            return (AllDown() & button) == 0;
        }

        ButtonState Get(Buttons button)
        {
            return IsButtonDown(button) ? ButtonState.Pressed : ButtonState.Released;
        }

        Buttons AllDown()
        {
            Buttons down = m_Buttons;
            Vector2 l = m_ThumbSticks.Left;
            Vector2 r = m_ThumbSticks.Right;
            if (l.X < -DigitalThreshold) down |= Input.Buttons.LeftThumbstickLeft;
            if (l.X > DigitalThreshold) down |= Input.Buttons.LeftThumbstickRight;
            if (l.Y > DigitalThreshold) down |= Input.Buttons.LeftThumbstickUp;
            if (l.Y < -DigitalThreshold) down |= Input.Buttons.LeftThumbstickDown;
            if (r.X < -DigitalThreshold) down |= Input.Buttons.RightThumbstickLeft;
            if (r.X > DigitalThreshold) down |= Input.Buttons.RightThumbstickRight;
            if (r.Y > DigitalThreshold) down |= Input.Buttons.RightThumbstickUp;
            if (r.Y < -DigitalThreshold) down |= Input.Buttons.RightThumbstickDown;
            if (m_Triggers.Left > DigitalThreshold) down |= Input.Buttons.LeftTrigger;
            if (m_Triggers.Right > DigitalThreshold) down |= Input.Buttons.RightTrigger;
            return down;
        }

        public static bool operator ==(GamePadState left, GamePadState right)
        {
            return left.m_IsConnected == right.m_IsConnected && left.m_Buttons == right.m_Buttons &&
                   left.m_ThumbSticks.Left == right.m_ThumbSticks.Left && left.m_ThumbSticks.Right == right.m_ThumbSticks.Right &&
                   left.m_Triggers.Left == right.m_Triggers.Left && left.m_Triggers.Right == right.m_Triggers.Right;
        }

        public static bool operator !=(GamePadState left, GamePadState right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is GamePadState && this == (GamePadState)obj;
        }

        public override int GetHashCode()
        {
            return (int)m_Buttons ^ (m_IsConnected ? 1 : 0);
        }
    }
}
