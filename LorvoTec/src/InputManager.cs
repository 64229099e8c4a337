using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LorvoTec
{
    //! reads the four pads once a frame, picks the master pad and watches it
    public class InputManager
    {
        //! pads read
        const int MaxPads = 4;

        //! singleton
        static InputManager Inst;

        //! one player per pad
        InputPlayer[] m_Players;

        //! pad that started, valid unless the state is ContFind
        int m_MasterIndex;

        //! while a session runs no pad joins or leaves
        bool m_InSession;

        //! master pad state
        InputManagerState m_State;

        //! singleton
        public static InputManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new InputManager();
            }
            return Inst;
        }

        //! ctor
        public InputManager()
        {
            m_Players = new InputPlayer[MaxPads];
            for (int i = 0; i < MaxPads; i++)
            {
                m_Players[i] = new InputPlayer((PlayerIndex)i);
            }
            Reset();
        }

        //! master pad state
        public InputManagerState State { get { return m_State; } }

        //! forget the master and every joined pad; the next pad to press Start or A becomes the master
        public void Reset()
        {
            m_MasterIndex = 0;
            m_InSession = false;
            m_State = InputManagerState.ContFind;
            foreach (InputPlayer Player in m_Players)
            {
                Player.m_Active = false;
            }
        }

        //! read the pads; call once a frame
        public void Update()
        {
            foreach (InputPlayer Player in m_Players)
            {
                Player.Update(GamePad.GetState(Player.Index));
            }

            InputPlayer Master = m_Players[m_MasterIndex];
            switch (m_State)
            {
                case InputManagerState.ContFind:
                    foreach (InputPlayer Player in m_Players)
                    {
                        if (Player.JustPressed(Buttons.Start) || Player.JustPressed(Buttons.A))
                        {
                            m_MasterIndex = (int)Player.Index;
                            Player.m_Active = true;
                            m_State = InputManagerState.OK;
                            break;
                        }
                    }
                    break;
                case InputManagerState.OK:
                    if (!Master.CurState.IsConnected)
                    {
                        m_State = InputManagerState.ContDisconnect;
                        GameStateStack.GetInstance().InputManagerError();
                    }
                    break;
                case InputManagerState.ContDisconnect:
                    if (Master.JustPressed(Buttons.Start))
                    {
                        m_State = InputManagerState.OK;
                    }
                    break;
            }

            // outside a session a pad joins with Start and leaves when pulled
            if (m_State == InputManagerState.OK && !m_InSession)
            {
                foreach (InputPlayer Player in m_Players)
                {
                    if (Player.JustPressed(Buttons.Start))
                    {
                        Player.m_Active = true;
                    }
                    else if (!Player.CurState.IsConnected && Player != Master)
                    {
                        Player.m_Active = false;
                    }
                }
            }
        }

        //! lock the joined pads for a game of PlayerCount players
        public void StartSession(int PlayerCount)
        {
            m_InSession = true;
        }

        //! unlock, and drop every pad but the master
        public void EndSession()
        {
            m_InSession = false;
            foreach (InputPlayer Player in m_Players)
            {
                Player.m_Active &= (int)Player.Index == m_MasterIndex;
            }
        }

        //! the pad that started
        public int MasterIndex()
        {
            return m_MasterIndex;
        }

        //! number of joined pads
        public int ActiveCount()
        {
            int Count = 0;
            foreach (InputPlayer Player in m_Players)
            {
                if (Player.Active)
                {
                    Count++;
                }
            }
            return Count;
        }

        //! one pad, joined or not
        public InputPlayer DirectPadState(int Index)
        {
            return m_Players[Index];
        }

        //! the master pad
        public InputPlayer DirectPadStateMaster()
        {
            return m_Players[m_MasterIndex];
        }

        //! true if any pad pressed the button this frame
        public bool TotalJustPressed(Buttons Button)
        {
            foreach (InputPlayer Player in m_Players)
            {
                if (Player.JustPressed(Button))
                {
                    return true;
                }
            }
            return false;
        }

        //! the left sticks of all pads added up
        public Vector2 TotalStickLeft()
        {
            Vector2 Total = Vector2.Zero;
            foreach (InputPlayer Player in m_Players)
            {
                Total += Player.CurState.ThumbSticks.Left;
            }
            return Total;
        }
    }
}
