using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LorvoTec
{
    //! one pad: its state this frame and last frame, and whether it has joined
    public class InputPlayer
    {
        //! frames a direction is held before it repeats (half a second at 60 frames a second)
        const int RepeatDelay = 30;

        //! frames between repeats once repeating
        const int RepeatRate = 6;

        //! how far the left stick must lean to count as a direction
        const float StickThreshold = 0.5f;

        //! the directions, in the order of m_HeldFrames
        static readonly Buttons[] Directions = { Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        //! which pad
        PlayerIndex m_Index;

        //! state read this frame
        GamePadState m_CurState;

        //! state read last frame
        GamePadState m_PrevState;

        //! frames each direction has been held, 0 when released
        int[] m_HeldFrames;

        //! joined (set by the input manager)
        internal bool m_Active;

        //! ctor
        public InputPlayer(PlayerIndex Index)
        {
            m_Index = Index;
            m_HeldFrames = new int[Directions.Length];
        }

        //! the pad this player reads
        public PlayerIndex Index { get { return m_Index; } }

        //! true once the pad has joined
        public bool Active { get { return m_Active; } }

        //! the state read this frame
        public GamePadState CurState { get { return m_CurState; } }

        //! true only on the frame the button goes down
        public bool JustPressed(Buttons Button)
        {
            return m_CurState.IsButtonDown(Button) && !m_PrevState.IsButtonDown(Button);
        }

        //! true on the frame a direction (DPad or left stick) goes down, then again every
        //! RepeatRate frames once it has been held RepeatDelay frames
        internal bool DirectionPressed(Buttons Direction)
        {
            int Held = m_HeldFrames[System.Array.IndexOf(Directions, Direction)];
            return Held == 1 || (Held > RepeatDelay && (Held - RepeatDelay) % RepeatRate == 0);
        }

        //! take this frame's state from the pad
        internal void Update(GamePadState State)
        {
            m_PrevState = m_CurState;
            m_CurState = State;

            Vector2 Stick = State.ThumbSticks.Left;
            for (int i = 0; i < Directions.Length; i++)
            {
                bool Held = State.IsButtonDown(Directions[i]);
                switch (Directions[i])
                {
                    case Buttons.DPadUp: Held |= Stick.Y > StickThreshold; break;
                    case Buttons.DPadDown: Held |= Stick.Y < -StickThreshold; break;
                    case Buttons.DPadLeft: Held |= Stick.X < -StickThreshold; break;
                    case Buttons.DPadRight: Held |= Stick.X > StickThreshold; break;
                }
                m_HeldFrames[i] = Held ? m_HeldFrames[i] + 1 : 0;
            }
        }
    }
}
