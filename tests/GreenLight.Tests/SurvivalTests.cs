using System.Linq;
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
    // A survival round with its protected waves, world and game-over flag in sight.
    class SurvivalProbe : GameStateGreenSurvival
    {
        public GameWorld World
        {
            get { return m_WorldList[0]; }
        }

        public int WaveNumber
        {
            get { return m_Wave; }
        }

        public bool Over
        {
            get { return m_GameOver; }
        }

        public string Load(PropertyNode Root)
        {
            return LoadBasicSurvivalData(Root);
        }

        public WaveDef WaveAt(int n)
        {
            return Wave(n);
        }

        // The next update starts the next wave.
        public void EndCoolDown()
        {
            m_State = SurvivalState.WaveBonusCoolDown;
            m_StateTimer = new LorvoTec.Timer(0.0f);
        }
    }

    // Single-player survival: the party, the waves of the survival doc and their road changes,
    // and a round played from the main menu to the saved hi-score table.
    public class SurvivalTests
    {
        // A survival doc on Design1 whose waves hold the given keys and values.
        static PropertyNode SurvivalDoc(params object[][] Waves)
        {
            PropertyNode Root = new PropertyNode();
            Root.AddStringChild("MapName", "Data\\Design1");
            PropertyNode List = new PropertyNode();
            List.SetName("Waves");
            foreach (object[] Keys in Waves)
            {
                PropertyNode Wave = new PropertyNode();
                Wave.SetName("Wave");
                for (int i = 0; i < Keys.Length; i += 2)
                {
                    Wave.AddStringChild((string)Keys[i], Keys[i + 1].ToString());
                }
                List.AddChild(Wave);
            }
            Root.AddChild(List);
            return Root;
        }

        [Fact]
        public void SeedSingleLeavesTheMasterPadAlone()
        {
            SurvivalPlayer Other = new SurvivalPlayer();
            Other.InputIndex = 3;
            Other.TeamIndex = 1;
            GameStateGreenSurvival.PlayerParty.Add(Other);
            GameStateGreenSurvival.PlayerParty.Add(Other);

            GameStateGreenSurvival.SeedSingle();

            Assert.Single(GameStateGreenSurvival.PlayerParty);
            Assert.Equal(InputManager.GetInstance().MasterIndex(), GameStateGreenSurvival.PlayerParty[0].InputIndex);
            Assert.Equal(0, GameStateGreenSurvival.PlayerParty[0].TeamIndex);
        }

        [Fact]
        public void WavesLoadFromTheDocAndTheLastRepeats()
        {
            SurvivalProbe Probe = new SurvivalProbe();
            string Map = Probe.Load(SurvivalDoc(
                new object[] { "Cars", 5, "SpawnInterval", 2, "DisableLinkFromID", 1, "DisableLinkToID", 2 },
                new object[] { "Cars", 8 }));

            Assert.Equal("Data\\Design1", Map);
            Assert.Equal(5, Probe.WaveAt(0).Cars);
            Assert.Equal(8, Probe.WaveAt(2).Cars);
            Assert.Equal(8, Probe.WaveAt(9).Cars);
            // A wave keeps what it does not list from the one before, but not its road changes.
            Assert.Equal(2.0f, Probe.WaveAt(2).SpawnTime);
            Assert.Equal(-1, Probe.WaveAt(2).DisableNodeID);
        }

        [Fact]
        public void AWavesRoadClosureAndOpeningReachTheWorld()
        {
            using (GameDriver Driver = new GameDriver(false))
            {
                Driver.WaitThreads();
                GameStateGreenSurvival.SeedSingle();
                GameStateGreenSurvival.SurvivalDataFile = "Data\\SurvivalData1";
                GameStateGreenSurvival.SurvivalTable = GLPMain.GetGameDataList()[0].HiScoreTable;
                SurvivalProbe Probe = new SurvivalProbe();
                Driver.Start(Probe, GameStateAction.ClearAndPush);

                // A road between two junctions: wave 1 closes it and wave 2 opens it again; a later
                // zoom alone closes nothing.
                GameNode From = Probe.World.GameGraph.Nodes().Cast<GameNode>().Last(n => !n.IsTerminal()
                    && n.m_Links.Any(l => !l.DestNode.IsTerminal()));
                GameNodeLink Road = From.m_Links.Last(l => !l.DestNode.IsTerminal());
                int To = Road.DestNode.ID();
                Probe.Load(SurvivalDoc(
                    new object[] { "Cars", 1, "SpawnInterval", 1, "BonusTime", 10, "DisableLinkFromID", From.ID(), "DisableLinkToID", To },
                    new object[] { "EnableLinkFromID", From.ID(), "EnableLinkToID", To }));

                Probe.EndCoolDown();
                Driver.Tick(200);
                Assert.False(Road.Active);
                Probe.EndCoolDown();
                Driver.Tick(1);
                Assert.True(Road.Active);
                Probe.World.SetZoom(0.1f, Vector2.Zero, new Vector2(0, 1));
                Driver.Tick(10);
                Assert.True(Road.Active);
            }
        }

        // A car at a red entrance of the selected light, found as the round plays.
        static Entity CarAtRed(GameWorld World)
        {
            float Spread;
            Vector2 Selected = World.TrafficManager.GetSelectedPos(out Spread);
            foreach (GameNode Node in World.GameGraph.Nodes())
            {
                foreach (GameNodeLink Link in Node.m_Links)
                {
                    Entity Front = Link.Entities().OrderBy(e => e.LinkDistance()).LastOrDefault();
                    if (Link.DestNode.Position() == Selected && !Link.DestNode.IsGreenForSource(Node)
                        && Front != null && !Front.IsMoving())
                    {
                        return Front;
                    }
                }
            }
            return null;
        }

        [Fact]
        public void ARoundFromTheMenuEndsInANamedAndSavedHiScore()
        {
            using (GameDriver Driver = new GameDriver())
            {
                // Single player opens the map lobby on map 3; map 1 (two to the left) is closed in the trial.
                Driver.Press(Buttons.A);
                Driver.TickUntil(() => GameDriver.Presence() == GamerPresenceMode.SurvivalMode, 10);
                GameStateGreenSurvival.SurvivalDataFile = null;
                Driver.Press(Buttons.DPadLeft);
                Driver.Press(Buttons.DPadLeft);
                Driver.Press(Buttons.A);
                Assert.Null(GameStateGreenSurvival.SurvivalDataFile);
                Guide.SimulateTrialMode = false;
                Driver.Press(Buttons.A);
                Driver.Tick(60);
                Assert.Equal("Data\\SurvivalData1", GameStateGreenSurvival.SurvivalDataFile);
                Assert.Equal(1, GameStateGreenSurvival.SurvivalMapIndex);
                SurvivalProbe Round = new SurvivalProbe();
                Driver.Start(Round);
                GameWorld World = Round.World;

                // A car held at red goes on once A turns its entrance green; the DPad selects another light.
                Entity Car = null;
                Driver.TickUntil(() => (Car = CarAtRed(World)) != null, 7200);
                GameNodeLink Road = Car.Link();
                Driver.Tick(30);
                Assert.Same(Road, Car.Link());
                for (int i = 0; i < 4 && Car.Link() == Road; i++)
                {
                    Driver.Press(Buttons.A);
                    Driver.Tick(60);
                }
                Assert.NotSame(Road, Car.Link());
                float Spread;
                Vector2 Light = World.TrafficManager.GetSelectedPos(out Spread);
                Driver.Press(Buttons.DPadRight);
                Assert.NotEqual(Light, World.TrafficManager.GetSelectedPos(out Spread));

                // Wave 1 ends (ambulance bonus, cool-down) and wave 2 begins; Start pauses and resumes.
                Driver.TickUntil(() => Round.WaveNumber >= 2, 3600);
                Driver.Press(Buttons.Start);
                Driver.Tick(1);
                Assert.Equal((GamerPresenceMode)46, GameDriver.Presence());
                Driver.Press(Buttons.Start);

                // The queues overflow (the game's own spawning, far faster than any wave): game over,
                // A (after its fade) opens name entry, Y the keyboard (an empty name shows with no
                // cursor; the name is typed back), Start saves the table.
                for (int i = 0; i < 80; i++)
                {
                    World.SpawnToQueue();
                }
                Driver.TickUntil(() => Round.Over, 3600);
                Driver.TickUntil(() =>
                {
                    Driver.Press(Buttons.A);
                    Driver.Tick(30);
                    return GameDriver.Presence() == GamerPresenceMode.GameOver;
                }, 20);
                string Name = PlayerProfileManager.GetInstance().Profile(0).Name;
                Guide.SimulateKeyboardText = "";
                Driver.Press(Buttons.Y);
                Driver.Tick(2);
                Guide.SimulateKeyboardText = Name;
                Driver.Press(Buttons.Y);
                Driver.Press(Buttons.Start);
                Driver.WaitThreads();
                Driver.TickUntil(() => GameDriver.Presence() == GamerPresenceMode.AtMenu, 10);

                HighScoreTableEntry Entry = GameStateHiScores.m_LastEntry;
                Assert.Equal(PlayerProfileManager.GetInstance().Profile(0).Name, Entry.Name);
                Assert.True(Entry.Data >= 2);
                HighScoreTableSimple Table = GLPMain.GetHiScoreTable("Survival1");
                Table.Load();
                Assert.Contains(Enumerable.Range(0, Table.Count()).Select(i => Table.Entry(i)),
                    e => e.Name == Entry.Name && e.Score == Entry.Score && e.Data == Entry.Data);

                // The log book holds the round: player, wave reached, score, map 1.
                LogBookEntry Last = Driver.LastLog();
                Assert.Equal(new object[] { Entry.Name, Entry.Data, Entry.Score, 1 }, new object[] { Last.User, Last.Wave, Last.Score, Last.Map });

                // Y shows map 1's global list: the pad's gamertag, score and wave; it is held after a restart.
                Driver.Press(Buttons.Y);
                Highscore Mine = GameStateHiScores.m_HighScoreBuffer[0];
                Assert.Equal(new object[] { "Player1", (long)Entry.Score, Entry.Data.ToString() }, new object[] { Mine.Gamer, Mine.Score, Mine.Message });
                ThreadManager.GetInstance().Shutdown();
                Driver.Game = new GLPMain();
                Driver.Tick(1);
                Driver.TickUntil(() =>
                {
                    Driver.WaitThreads();
                    return HighscoreComponent.Global.GetHighscores(new Highscore[2], 1) == 1;
                }, 5);
            }
        }
    }
}
