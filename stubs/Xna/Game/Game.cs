// Stand-in for XNA Framework 3.1: Game (Run loop, Tick, components, screen text to stdout).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        //! shortest gap between two printed screen blocks
        static readonly TimeSpan PrintInterval = TimeSpan.FromSeconds(0.5);

        //! the elapsed time of a tick with IsFixedTimeStep
        static readonly TimeSpan TargetElapsedTime = TimeSpan.FromTicks(166667);

        GameComponentCollection m_Components;
        GameServiceContainer m_Services;
        ContentManager m_Content;
        List<IGameComponent> m_Initialised;
        bool m_Exiting;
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
            m_Content = new ContentManager(m_Services, "");
            m_Initialised = new List<IGameComponent>();
            m_Clock = new Stopwatch();
            m_GameTime = new GameTime();
            IsFixedTimeStep = true;
            m_LastPrint = TimeSpan.MinValue;
        }

        public GameComponentCollection Components { get { return m_Components; } }
        public GameServiceContainer Services { get { return m_Services; } }
        public bool IsFixedTimeStep { get; set; }

        public ContentManager Content { get { return m_Content; } }

        public GraphicsDevice GraphicsDevice
        {
            get { return GraphicsDeviceManager != null ? GraphicsDeviceManager.GraphicsDevice : null; }
        }

        //! Initialize, LoadContent, then one Tick after another until Exit.
        public void Run()
        {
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
            // With IsFixedTimeStep, XNA may run several Updates in one Tick to catch up when
            // behind; here ElapsedGameTime is always the fixed step, however long the tick really
            // took.
            TimeSpan elapsed = IsFixedTimeStep ? TargetElapsedTime : real;

            m_GameTime.ElapsedGameTime = elapsed;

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
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        //! components added after start-up are initialised before their first update
        protected virtual void Update(GameTime gameTime)
        {
            // XNA skips disabled components, orders them by UpdateOrder and initialises a
            // component as soon as it is added while running; this loop updates every
            // GameComponent in collection order.
            foreach (IGameComponent component in new List<IGameComponent>(m_Components))
            {
                InitialiseComponent(component);
                GameComponent updateable = component as GameComponent;
                if (updateable != null)
                {
                    updateable.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Draws no components, unlike XNA's Draw, which draws each visible DrawableGameComponent.
        /// </summary>
        protected virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Does nothing in this stub; XNA's Dispose also disposes the components and the content
        /// manager.
        /// </summary>
        public void Dispose()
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
            // The Guide's keyboard covers the screen while it is open; the screen is printed again after it.
            if (Guide.IsVisible)
            {
                m_LastBlock = null;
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
