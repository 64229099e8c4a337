using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GreenLightProject;
using GreenLightProject.GameGraph;
using GreenLightProject.GameStates;
using LorvoTec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GreenLight.Tests
{
    // The versus round the lobby starts, with its two worlds and game-over flag in sight.
    class VersusProbe : GameStateGreenSurvivalVS
    {
        public bool Down;

        public List<GameWorld> Worlds
        {
            get { return m_WorldList; }
        }

        public bool Over
        {
            get { return m_GameOver; }
        }

        public override void Shutdown()
        {
            Down = true;
            base.Shutdown();
        }
    }

    // The co-op round the lobby starts, with its world in sight.
    class CoopProbe : GameStateGreenSurvival
    {
        public GameWorld World
        {
            get { return m_WorldList[0]; }
        }
    }

    // Exits the game loop in its second update, so Run draws and prints one frame.
    class OneFrame : GameComponent
    {
        int m_Updates;

        public OneFrame(Game Game) : base(Game)
        {
        }

        public override void Update(GameTime Time)
        {
            if (++m_Updates == 2)
            {
                Game.Exit();
            }
        }
    }

    // Two pads from the main menu's co-op and versus entries through the join lobby and the map
    // lobby into play, and a versus round to its result.
    public class VersusTests
    {
        // Held for one tick on pad Two and released.
        static void PressTwo(GameDriver Driver, Buttons Button)
        {
            GamePad.SetState(PlayerIndex.Two, new GamePadState(Vector2.Zero, Vector2.Zero, 0.0f, 0.0f, Button));
            Driver.Tick(1);
            GamePad.SetState(PlayerIndex.Two, GameDriver.Idle);
            Driver.Tick(1);
        }

        // Main menu entry Entry (2 co-op, 3 versus; the title leaves 1 selected); pad Two joins
        // with Start, both pads get ready with A, pad Two renames itself with Y and the master's
        // Start opens the map lobby, where A starts the selected map as State.
        static void StartRound(GameDriver Driver, int Entry, GameStateGreenSurvival State)
        {
            GamePad.SetState(PlayerIndex.Two, GameDriver.Idle);
            for (int i = 1; i < Entry; i++)
            {
                Driver.Press(Buttons.DPadDown);
            }
            Driver.Press(Buttons.A);
            Driver.TickUntil(() => GameDriver.Presence() == GamerPresenceMode.Stage, 10);
            PressTwo(Driver, Buttons.Start);
            Driver.Press(Buttons.Start);
            Assert.Equal(GamerPresenceMode.Stage, GameDriver.Presence());
            Driver.Press(Buttons.A);
            PressTwo(Driver, Buttons.A);
            Guide.SimulateKeyboardText = "Rival";
            PressTwo(Driver, Buttons.Y);
            Driver.Press(Buttons.Start);
            Driver.TickUntil(() => GameDriver.Presence() == GamerPresenceMode.SurvivalMode, 10);
            Assert.Equal(new[] { 0, 1 }, GameStateGreenSurvival.PlayerParty.Select(p => p.TeamIndex));
            Driver.Press(Buttons.A);
            Driver.Tick(1);

            // The lobby's round is restarted on the same statics as one the test can see into.
            GameStateStackRequest Request;
            Request.State = State;
            Request.Action = GameStateAction.Replace;
            GameStateStack.GetInstance().AddCommand(Request);
            Driver.Tick(1);
        }

        // The text the frame puts on screen, as Run prints it at a terminal. The game draws no
        // more frames after this (its loop has exited) but still updates.
        static string ScreenText(GameDriver Driver)
        {
            StringWriter Text = new StringWriter();
            TextWriter Out = Console.Out;
            Console.SetOut(Text);
            try
            {
                Driver.Game.Components.Add(new OneFrame(Driver.Game));
                Driver.Game.Run();
            }
            finally
            {
                Console.SetOut(Out);
            }
            return Text.ToString();
        }

        [Fact]
        public void TwoPadsPlayAVersusRoundTheFloodedSideLoses()
        {
            using (GameDriver Driver = new GameDriver())
            {
                try
                {
                    VersusProbe Round = new VersusProbe();
                    StartRound(Driver, 3, Round);
                    Assert.Equal(GamerPresenceMode.LocalVersus, GameDriver.Presence());

                    // Both worlds get the wave's cars.
                    Driver.TickUntil(() => Round.Worlds.All(w => w.EntityCount > 0), 1200);

                    // Pad Two's world (team 1) overflows: the game's own spawning, far faster
                    // than any wave; team 0 wins.
                    for (int i = 0; i < 80; i++)
                    {
                        Round.Worlds[1].SpawnToQueue();
                    }
                    Driver.TickUntil(() => Round.Over, 3600);
                    Driver.Tick(2);
                    Assert.Equal(GamerPresenceMode.Racing, GameDriver.Presence());
                    Assert.Equal(new[] { 1, 0 }, GameStateGreenSurvivalVS.TeamParty.Select(t => t.Score));

                    // Left team 0 won, right team 1 lost; the tally is 1 to 0; then the players.
                    string[] Lines = ScreenText(Driver).Split('\n').Select(l => l.Trim()).ToArray();
                    int Win = Array.IndexOf(Lines, "Win!");
                    Assert.True(Win > 0);
                    Assert.Equal(new[] { "Win!", "Lose!", "1", "0", PlayerProfileManager.GetInstance().Profile(0).Name, "Rival" },
                        Lines.Skip(Win).Take(6));

                    // The log book holds the versus round on the map played.
                    Driver.WaitThreads();
                    string LogFile = Directory.GetFiles(Driver.Storage, "LogBook.xml", SearchOption.AllDirectories).Single();
                    List<LogBookEntry> Log;
                    using (FileStream Stream = File.OpenRead(LogFile))
                    {
                        Log = (List<LogBookEntry>)new XmlSerializer(typeof(List<LogBookEntry>)).Deserialize(Stream);
                    }
                    Assert.Equal((int)GameType.GameType_SurvivalVS, Log.Last().GameType);
                    Assert.Equal(2, Log.Last().PlayerCount);
                    Assert.Equal(GameStateGreenSurvival.SurvivalMapIndex, Log.Last().Map);

                    // The winner's Start does nothing; the loser's picks the next map in the lobby.
                    Driver.Press(Buttons.Start);
                    Assert.Equal(GamerPresenceMode.Racing, GameDriver.Presence());
                    PressTwo(Driver, Buttons.Start);
                    Driver.Tick(1);
                    Assert.Equal(GamerPresenceMode.SurvivalMode, GameDriver.Presence());
                    Assert.True(Round.Down);
                    PressTwo(Driver, Buttons.A);
                    Driver.Tick(1);
                    Assert.Equal(GamerPresenceMode.LocalVersus, GameDriver.Presence());
                }
                finally
                {
                    GamePad.SetState(PlayerIndex.Two, new GamePadState());
                }
            }
        }

        // A no-entry strike looks for a link the team is not already blocking.
        [Fact]
        public void ALinkBlockedByANoEntryIsInUse()
        {
            TeamCard Card = new TeamCard();
            DisableLinkEntry Link = new DisableLinkEntry();
            Link.FromID = 2;
            Link.ToID = 6;
            Assert.False(Card.IsEntryUsed(Link));
            Card.Affectors.Add(new Affector { m_Affect = AffectType.NoEntry, FromID = 2, ToID = 6 });
            Assert.True(Card.IsEntryUsed(Link));
        }

        [Fact]
        public void TwoPadsInCoopSwitchLightsInOneWorld()
        {
            using (GameDriver Driver = new GameDriver())
            {
                try
                {
                    CoopProbe Round = new CoopProbe();
                    StartRound(Driver, 2, Round);
                    Assert.Equal(GamerPresenceMode.LocalCoOp, GameDriver.Presence());
                    Driver.Tick(60);

                    // Each pad's A turns the light it has selected, each its own.
                    List<TrafficLight> Lights = Enumerable.Range(0, Round.World.TrafficManager.LightCount())
                        .Select(i => Round.World.TrafficManager.GetLight(i)).ToList();
                    List<Vector2> Before = Lights.Select(l => l.Direction()).ToList();
                    Driver.Press(Buttons.A);
                    List<Vector2> AfterOne = Lights.Select(l => l.Direction()).ToList();
                    PressTwo(Driver, Buttons.A);
                    List<Vector2> AfterTwo = Lights.Select(l => l.Direction()).ToList();
                    int One = Enumerable.Range(0, Lights.Count).Single(i => Before[i] != AfterOne[i]);
                    int Two = Enumerable.Range(0, Lights.Count).Single(i => AfterOne[i] != AfterTwo[i]);
                    Assert.NotEqual(One, Two);
                }
                finally
                {
                    GamePad.SetState(PlayerIndex.Two, new GamePadState());
                }
            }
        }
    }
}
