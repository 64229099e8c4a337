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
    // Runs after the commands queued before it, so it marks the end of the start-up load.
    class StartLoadDone : ThreadCommand
    {
        public ManualResetEventSlim Done = new ManualResetEventSlim();

        public override void Execute()
        {
            Done.Set();
            base.Execute();
        }
    }

    // The program as a player starts it: logo, title, main menu and back.
    public class StartTests
    {
        // Each screen shows itself in the presence it sets: the logo 56, the title AtMenu, the main menu 46.
        static GamerPresenceMode Presence()
        {
            return Gamer.SignedInGamers[PlayerIndex.One].Presence.PresenceMode;
        }

        // Ticks until the screen's presence shows, at most Ticks times.
        static void TickUntil(GLPMain Game, GamerPresenceMode Mode, int Ticks)
        {
            for (int i = 0; i < Ticks && Presence() != Mode; i++)
            {
                Game.Tick();
            }
            Assert.Equal(Mode, Presence());
        }

        [Fact]
        public void TheLogoLeadsToTheTitleAButtonToTheMainMenuAndBBack()
        {
            string Storage = Path.Combine(Path.GetTempPath(), "glp-start-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Storage);
            GamePadState Idle = new GamePadState(Vector2.Zero, Vector2.Zero, 0.0f, 0.0f);
            GamePad.SetState(PlayerIndex.One, Idle);
            try
            {
                GLPMain Game = new GLPMain();
                Game.IsFixedTimeStep = true;
                Game.Tick();
                StartLoadDone Load = new StartLoadDone();
                ThreadManager.GetInstance().AddCommand(Load);
                Game.Tick();
                Assert.Equal((GamerPresenceMode)56, Presence());

                // The logo holds for 12 s, 720 ticks of 1/60 s; the title is on before 800.
                for (int i = 0; i < 700; i++)
                {
                    Game.Tick();
                }
                Assert.Equal((GamerPresenceMode)56, Presence());
                TickUntil(Game, GamerPresenceMode.AtMenu, 100);

                // The start-up load has filled the modes, their tables and the progress items.
                Assert.True(Load.Done.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(5, GLPMain.GetGameDataList().Count);
                Assert.Equal(5, GLPMain.GetHiScoreTableList().Count);
                Assert.All(GLPMain.GetHiScoreTableList(), t => Assert.Equal(10, t.Count()));
                Assert.True(GameProgress.GetInstance().IsItemAvailable("Map3"));
                Assert.False(GameProgress.GetInstance().IsItemAvailable("Map1"));

                GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0.0f, 0.0f, Buttons.A));
                Game.Tick();
                GamePad.SetState(PlayerIndex.One, Idle);
                TickUntil(Game, (GamerPresenceMode)46, 10);

                GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0.0f, 0.0f, Buttons.B));
                Game.Tick();
                GamePad.SetState(PlayerIndex.One, Idle);
                TickUntil(Game, GamerPresenceMode.AtMenu, 10);
            }
            finally
            {
                GamePad.SetState(PlayerIndex.One, new GamePadState());
                Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", null);
                if (Directory.Exists(Storage))
                {
                    Directory.Delete(Storage, true);
                }
            }
        }
    }
}
