using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace LorvoTec
{
    //! the stack of game states: every state on it is updated and drawn, bottom first
    public class GameStateStack
    {
        //! singleton
        static GameStateStack Inst;

        //! return the singleton instance
        public static GameStateStack GetInstance()
        {
            if (Inst == null)
            {
                Inst = new GameStateStack();
            }
            return Inst;
        }

        //! the states, bottom (root) first
        List<GameState> m_States = new List<GameState>();

        //! requests waiting for the next Update
        List<GameStateStackRequest> m_Requests = new List<GameStateStackRequest>();

        //! handed to each state
        GraphicsDeviceManager m_Graphics;
        ContentManager m_Content;

        //! finds the classes data names
        TypeProvider m_TypeProvider;

        //! carries out the events data names
        CustomEventProvider m_EventProvider;

        //! errors reported since the last Update
        bool m_InputManagerError;
        bool m_StorageManagerError;

        //! set when the game should quit
        public bool RequestExit;

        //! whether the costlier post-processing is drawn
        public bool AdvGraphics = true;

        //! set up, with an empty stack
        public void Initialise(GraphicsDeviceManager Graphics, ContentManager Content, TypeProvider Types, CustomEventProvider Events)
        {
            m_Graphics = Graphics;
            m_Content = Content;
            m_TypeProvider = Types;
            m_EventProvider = Events;
            m_States.Clear();
            m_Requests.Clear();
            m_InputManagerError = false;
            m_StorageManagerError = false;
            RequestExit = false;
        }

        //! the game's event provider
        public CustomEventProvider GetEventProvider()
        {
            return m_EventProvider;
        }

        //! queue a request; requests are carried out in order at the start of the next Update
        public void AddCommand(GameStateStackRequest Request)
        {
            m_Requests.Add(Request);
        }

        //! a new state of the class with this full name, found through the type provider
        public GameState CreateState(string ClassName)
        {
            return (GameState)Activator.CreateInstance(m_TypeProvider.FindType(ClassName));
        }

        //! whether State is the top state
        public bool IsTop(GameState State)
        {
            return m_States.Count > 0 && m_States[m_States.Count - 1] == State;
        }

        //! the InputManager reports an error: the top state hears of it in the next Update
        public void InputManagerError()
        {
            m_InputManagerError = true;
        }

        //! the StorageManager reports an error: the top state hears of it in the next Update
        public void StorageManagerError()
        {
            m_StorageManagerError = true;
        }

        //! carry out the queued requests, pass on reported errors, then update every state, top last
        public void Update(float fDeltaTime)
        {
            // Requests queued while these are carried out (or during the updates below) wait for
            // the next Update.
            List<GameStateStackRequest> requests = m_Requests;
            m_Requests = new List<GameStateStackRequest>();
            foreach (GameStateStackRequest request in requests)
            {
                Apply(request);
            }

            if (m_InputManagerError)
            {
                m_InputManagerError = false;
                if (m_States.Count > 0)
                    m_States[m_States.Count - 1].OnInputManagerError();
            }
            if (m_StorageManagerError)
            {
                m_StorageManagerError = false;
                if (m_States.Count > 0)
                    m_States[m_States.Count - 1].OnStorageManagerError();
            }

            for (int i = 0; i < m_States.Count; i++)
            {
                m_States[i].Update(fDeltaTime);
            }
        }

        //! draw every state, bottom first
        public void Draw()
        {
            for (int i = 0; i < m_States.Count; i++)
            {
                m_States[i].Draw();
            }
        }

        //! carry out one request
        void Apply(GameStateStackRequest Request)
        {
            switch (Request.Action)
            {
                case GameStateAction.Push:
                    Add(Request.State);
                    break;
                case GameStateAction.Pop:
                    RemoveTop();
                    break;
                case GameStateAction.DestroyToRoot:
                    while (m_States.Count > 1)
                    {
                        RemoveTop();
                    }
                    break;
                case GameStateAction.ClearAndPush:
                    while (m_States.Count > 0)
                    {
                        RemoveTop();
                    }
                    Add(Request.State);
                    break;
                case GameStateAction.Replace:
                    RemoveTop();
                    Add(Request.State);
                    break;
            }
        }

        //! bring a state in on top
        void Add(GameState State)
        {
            m_States.Add(State);
            State.Init(m_Graphics, m_Content);
        }

        //! take the top state out, if any
        void RemoveTop()
        {
            if (m_States.Count == 0)
                return;
            GameState top = m_States[m_States.Count - 1];
            m_States.RemoveAt(m_States.Count - 1);
            top.Shutdown();
        }
    }
}
