using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
            Driver.Press(Buttons.Start, PlayerIndex.Two);
            Driver.Press(Buttons.Start);
            Assert.Equal(GamerPresenceMode.Stage, GameDriver.Presence());
            Driver.Press(Buttons.A);
            Driver.Press(Buttons.A, PlayerIndex.Two);
            Guide.SimulateKeyboardText = "Rival";
            Driver.Press(Buttons.Y, PlayerIndex.Two);
            Driver.Press(Buttons.Start);
            Driver.TickUntil(() => GameDriver.Presence() == GamerPresenceMode.SurvivalMode, 10);
            Assert.Equal(new[] { 0, 1 }, GameStateGreenSurvival.PlayerParty.Select(p => p.TeamIndex));
            Driver.Press(Buttons.A);
            Driver.Tick(1);
            Driver.Start(State);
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
                VersusProbe Round = new VersusProbe();
                StartRound(Driver, 3, Round);
                Assert.Equal(GamerPresenceMode.LocalVersus, GameDriver.Presence());
                Driver.TickUntil(() => Round.Worlds.All(w => w.EntityCount > 0), 1200);

                // Pad Two's world (team 1) overflows, by the game's own spawning far faster than any
                // wave; team 0 wins.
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

                LogBookEntry Last = Driver.LastLog();
                Assert.Equal((int)GameType.GameType_SurvivalVS, Last.GameType);
                Assert.Equal(2, Last.PlayerCount);
                Assert.Equal(GameStateGreenSurvival.SurvivalMapIndex, Last.Map);

                // The winner's Start does nothing; the loser's picks the next map in the lobby.
                Driver.Press(Buttons.Start);
                Assert.Equal(GamerPresenceMode.Racing, GameDriver.Presence());
                Driver.Press(Buttons.Start, PlayerIndex.Two);
                Driver.Tick(1);
                Assert.Equal(GamerPresenceMode.SurvivalMode, GameDriver.Presence());
                Assert.True(Round.Down);
                Driver.Press(Buttons.A, PlayerIndex.Two);
                Driver.Tick(1);
                Assert.Equal(GamerPresenceMode.LocalVersus, GameDriver.Presence());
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
                SurvivalProbe Round = new SurvivalProbe();
                StartRound(Driver, 2, Round);
                Assert.Equal(GamerPresenceMode.LocalCoOp, GameDriver.Presence());
                Driver.Tick(60);

                // Each pad's A turns the light it has selected, each its own.
                TrafficLightManager Lights = Round.World.TrafficManager;
                Func<Vector2[]> Directions = () => Enumerable.Range(0, Lights.LightCount()).Select(i => Lights.GetLight(i).Direction()).ToArray();
                Vector2[] Before = Directions();
                Driver.Press(Buttons.A);
                Vector2[] AfterOne = Directions();
                Driver.Press(Buttons.A, PlayerIndex.Two);
                Vector2[] AfterTwo = Directions();
                int One = Enumerable.Range(0, Before.Length).Single(i => Before[i] != AfterOne[i]);
                int Two = Enumerable.Range(0, Before.Length).Single(i => AfterOne[i] != AfterTwo[i]);
                Assert.NotEqual(One, Two);
            }
        }
    }
}
