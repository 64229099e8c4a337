using System;
using System.IO;
using System.Threading;
using GreenLightProject;
using LorvoTec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GreenLight.Tests
{
    // Runs after the commands queued before it on the game's worker thread.
    class ThreadsDone : ThreadCommand
    {
        public ManualResetEventSlim Done = new ManualResetEventSlim();

        public override void Execute()
        {
            Done.Set();
            base.Execute();
        }
    }

    // The real GLPMain booted as a player starts it, logo and title, to the main menu, with
    // storage in a folder of its own and pad One driven by the test.
    class GameDriver : IDisposable
    {
        public static readonly GamePadState Idle = new GamePadState(Vector2.Zero, Vector2.Zero, 0.0f, 0.0f);

        public GLPMain Game;
        public string Storage;

        public GameDriver()
        {
            Storage = Path.Combine(Path.GetTempPath(), "glp-play-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Storage);
            GamePad.SetState(PlayerIndex.One, Idle);

            Game = new GLPMain();
            Game.IsFixedTimeStep = true;
            Game.Tick();
            WaitThreads();

            // The logo holds for 12 s; the title shows AtMenu and A there opens the main menu (46).
            TickUntil(() => Presence() == GamerPresenceMode.AtMenu, 900);
            Press(Buttons.A);
            TickUntil(() => Presence() == (GamerPresenceMode)46, 10);
        }

        // Each screen shows itself in the presence it sets.
        public static GamerPresenceMode Presence()
        {
            return Gamer.SignedInGamers[PlayerIndex.One].Presence.PresenceMode;
        }

        // Waits for the commands queued so far on the worker thread (loads and saves).
        public void WaitThreads()
        {
            ThreadsDone Marker = new ThreadsDone();
            ThreadManager.GetInstance().AddCommand(Marker);
            Assert.True(Marker.Done.Wait(TimeSpan.FromSeconds(30)));
        }

        public void Tick(int Ticks)
        {
            for (int i = 0; i < Ticks; i++)
            {
                Game.Tick();
            }
        }

        // Ticks until Done, at most Ticks times.
        public void TickUntil(Func<bool> Done, int Ticks)
        {
            for (int i = 0; i < Ticks && !Done(); i++)
            {
                Game.Tick();
            }
            Assert.True(Done());
        }

        // Held for one tick and released: the states see it in the second tick.
        public void Press(Buttons Button)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0.0f, 0.0f, Button));
            Game.Tick();
            GamePad.SetState(PlayerIndex.One, Idle);
            Game.Tick();
        }

        public void Dispose()
        {
            WaitThreads();
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            Guide.SimulateTrialMode = true;
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", null);
            if (Directory.Exists(Storage))
            {
                Directory.Delete(Storage, true);
            }
        }
    }
}
