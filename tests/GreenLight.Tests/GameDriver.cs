using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using GreenLightProject;
using GreenLightProject.GameGraph;
using LorvoTec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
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

    // The real GLPMain, its storage in a folder of its own and its pads driven by the test;
    // booted as a player starts it (logo, title, A) to the main menu unless ToMenu is false.
    class GameDriver : IDisposable
    {
        public static readonly GamePadState Idle = Pad();

        public GLPMain Game;
        public string Storage = Path.Combine(Path.GetTempPath(), "glp-play-" + Guid.NewGuid().ToString("N"));

        public GameDriver(bool ToMenu = true)
        {
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Storage);
            GamePad.SetState(PlayerIndex.One, Idle);
            Game = new GLPMain();
            Game.IsFixedTimeStep = true;
            Game.Tick();
            if (ToMenu)
            {
                WaitThreads();
                TickUntil(() => Presence() == GamerPresenceMode.AtMenu, 900);
                Press(Buttons.A);
                TickUntil(() => Presence() == (GamerPresenceMode)46, 10);
            }
        }

        public static GamePadState Pad(params Buttons[] Held)
        {
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0.0f, 0.0f, Held);
        }

        // Each screen shows itself in the presence it sets: the logo 56, the title AtMenu, the main menu 46.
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

        public void TickUntil(Func<bool> Done, int Ticks)
        {
            for (int i = 0; i < Ticks && !Done(); i++)
            {
                Game.Tick();
            }
            Assert.True(Done());
        }

        // Held for one tick and released: the states see it in the second tick.
        public void Press(Buttons Button, PlayerIndex Index = PlayerIndex.One)
        {
            GamePad.SetState(Index, Pad(Button));
            Game.Tick();
            GamePad.SetState(Index, Idle);
            Game.Tick();
        }

        // Brings State in (by default in place of the round or tutorial a menu started, on the
        // same statics, so that the test sees into it).
        public void Start(GameState State, GameStateAction Action = GameStateAction.Replace)
        {
            GameStateStackRequest Request;
            Request.State = State;
            Request.Action = Action;
            GameStateStack.GetInstance().AddCommand(Request);
            Game.Tick();
        }

        // The last round of the saved log book.
        public LogBookEntry LastLog()
        {
            WaitThreads();
            using (FileStream Stream = File.OpenRead(Directory.GetFiles(Storage, "LogBook.xml", SearchOption.AllDirectories).Single()))
            {
                return ((List<LogBookEntry>)new XmlSerializer(typeof(List<LogBookEntry>)).Deserialize(Stream)).Last();
            }
        }

        // Ends the game's threads once its saves are done, as the program does when it quits.
        public void Dispose()
        {
            ThreadManager.GetInstance().Shutdown();
            for (int i = 0; i < 4; i++)
            {
                GamePad.SetState((PlayerIndex)i, new GamePadState());
            }
            SignedInGamer.SimulateSignOut(PlayerIndex.One);
            Guide.SimulateTrialMode = true;
            Guide.SimulateNoStorageDevice = false;
            Guide.SimulateKeyboardText = null;
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", null);
            if (Directory.Exists(Storage))
            {
                Directory.Delete(Storage, true);
            }
        }
    }

    // A content folder of its own for the docs a test writes. The doc cache outlives the test,
    // so each doc gets a new name.
    class DocFolder : IDisposable
    {
        public string Root = Path.Combine(Path.GetTempPath(), "glp-docs-" + Guid.NewGuid().ToString("N"));
        public ContentManager Content;

        public DocFolder()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Data"));
            Content = new ContentManager(null, Root);
            PropertyDocCache.GetInstance().Initalise(Content);
        }

        // Writes the doc and returns its name.
        public string Write(string Xml, string Name = null)
        {
            Name = Name ?? "Doc" + Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(Root, "Data", Name + ".xml"), Xml);
            return "Data\\" + Name;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
