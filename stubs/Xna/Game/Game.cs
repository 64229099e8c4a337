// Stand-in for XNA Framework 3.1: Game (Run loop, Tick, components, screen text to stdout).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        //! shortest gap between two printed screen blocks
        static readonly TimeSpan PrintInterval = TimeSpan.FromSeconds(0.5);

        GameComponentCollection m_Components;
        GameServiceContainer m_Services;
        ContentManager m_Content;
        List<IGameComponent> m_Initialised;
        bool m_InitDone;
        bool m_ContentLoaded;
        bool m_Exiting;
        bool m_Running;
        Stopwatch m_Clock;
        TimeSpan m_LastTick;
        GameTime m_GameTime;
        string m_LastBlock;
        TimeSpan m_LastPrint;

        internal GraphicsDeviceManager GraphicsDeviceManager;

        public Game()
        {
            m_Components = new GameComponentCollection();
            m_Services = new GameServiceContainer();
            m_Content = new ContentManager(m_Services);
            m_Initialised = new List<IGameComponent>();
            m_Clock = new Stopwatch();
            m_GameTime = new GameTime();
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(166667);
            m_LastPrint = TimeSpan.MinValue;
        }

        public GameComponentCollection Components { get { return m_Components; } }
        public GameServiceContainer Services { get { return m_Services; } }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }
        public bool IsActive { get { return true; } }

        public ContentManager Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return GraphicsDeviceManager != null ? GraphicsDeviceManager.GraphicsDevice : null; }
        }

        //! Initialize, LoadContent, then one Tick after another until Exit.
        public void Run()
        {
            m_Running = true;
            try
            {
                EnsureInitialised();
                while (!m_Exiting)
                {
                    TimeSpan start = m_Clock.Elapsed;
                    Tick();
                    if (m_Exiting)
                    {
                        break;
                    }
                    PrintScreenText();
                    // Paces the loop to the target rate, like a presented frame would.
                    TimeSpan spent = m_Clock.Elapsed - start;
                    if (spent < TargetElapsedTime)
                    {
                        Thread.Sleep(TargetElapsedTime - spent);
                    }
                }
            }
            finally
            {
                m_Running = false;
                UnloadContent();
            }
        }

        //! One Update and one Draw. The first Tick of a game that was not Run initialises it.
        public void Tick()
        {
            EnsureInitialised();

            TimeSpan now = m_Clock.Elapsed;
            TimeSpan real = now - m_LastTick;
            m_LastTick = now;
            TimeSpan elapsed = IsFixedTimeStep ? TargetElapsedTime : real;

            m_GameTime.ElapsedGameTime = elapsed;
            m_GameTime.TotalGameTime += elapsed;
            m_GameTime.ElapsedRealTime = real;
            m_GameTime.TotalRealTime = now;
            m_GameTime.IsRunningSlowly = false;

            Update(m_GameTime);
            if (m_Exiting)
            {
                return;
            }

            SpriteBatch.BeginFrame();
            Draw(m_GameTime);
        }

        public void Exit()
        {
            m_Exiting = true;
        }

        protected virtual void Initialize()
        {
            foreach (IGameComponent component in new List<IGameComponent>(m_Components))
            {
                InitialiseComponent(component);
            }
            m_InitDone = true;
            if (!m_ContentLoaded)
            {
                m_ContentLoaded = true;
                LoadContent();
            }
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            InitialiseNewComponents();
            foreach (IGameComponent component in new List<IGameComponent>(m_Components))
            {
                IUpdateable updateable = component as IUpdateable;
                if (updateable != null && updateable.Enabled)
                {
                    updateable.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        void EnsureInitialised()
        {
            if (m_Clock.IsRunning)
            {
                return;
            }
            m_Clock.Start();
            m_LastTick = m_Clock.Elapsed;

            Initialize();
            // A game whose Initialize skips base.Initialize still gets its content loaded.
            if (!m_ContentLoaded)
            {
                m_ContentLoaded = true;
                LoadContent();
            }
            m_InitDone = true;
        }

        //! components added after start-up are initialised before their first update
        void InitialiseNewComponents()
        {
            if (!m_InitDone)
            {
                return;
            }
            foreach (IGameComponent component in new List<IGameComponent>(m_Components))
            {
                InitialiseComponent(component);
            }
        }

        void InitialiseComponent(IGameComponent component)
        {
            if (!m_Initialised.Contains(component))
            {
                m_Initialised.Add(component);
                component.Initialize();
            }
        }

        //! Prints the strings drawn this frame as one block, when they changed, at most twice a second.
        void PrintScreenText()
        {
            if (!m_Running)
            {
                return;
            }
            TimeSpan now = m_Clock.Elapsed;
            if (m_LastPrint != TimeSpan.MinValue && now - m_LastPrint < PrintInterval)
            {
                return;
            }

            StringBuilder block = new StringBuilder();
            foreach (string line in SpriteBatch.FrameStrings)
            {
                block.AppendLine(line);
            }
            string text = block.ToString();
            if (text == m_LastBlock)
            {
                return;
            }
            m_LastBlock = text;
            m_LastPrint = now;
            Console.Out.Write("-------- screen --------" + Environment.NewLine + text);
            Console.Out.Flush();
        }
    }
}
