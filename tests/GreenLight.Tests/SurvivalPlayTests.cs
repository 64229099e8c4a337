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
    // The round the lobby starts, with its world, wave and game-over flag in sight.
    class PlayProbe : GameStateGreenSurvival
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
    }

    // Single-player survival played from the main menu to the saved hi-score table.
    public class SurvivalPlayTests
    {
        [Fact]
        public void ARoundFromTheMenuEndsInANamedAndSavedHiScore()
        {
            using (GameDriver Driver = new GameDriver())
            {
                // Single player (the title selects it) opens the map lobby. The trial plays only
                // map 3, where the lobby starts; map 1 (two to the left) needs the full version.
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

                // The lobby's round is restarted on the same statics as one the test can see into.
                PlayProbe Round = new PlayProbe();
                GameStateStackRequest Request;
                Request.State = Round;
                Request.Action = GameStateAction.Replace;
                GameStateStack.GetInstance().AddCommand(Request);
                Driver.Tick(1);
                GameWorld World = Round.World;

                // A car held at a red entrance of the selected light goes on once A turns that
                // entrance green.
                TrafficLight Light = null;
                GameNodeLink Road = null;
                Entity Car = null;
                Driver.TickUntil(() =>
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
                                Light = World.TrafficManager.GetLightByNodeID(Link.DestNode.ID());
                                Road = Link;
                                Car = Front;
                                return true;
                            }
                        }
                    }
                    return false;
                }, 7200);
                Driver.Tick(30);
                Assert.Same(Road, Car.Link());
                for (int i = 0; i < 4 && Car.Link() == Road; i++)
                {
                    Driver.Press(Buttons.A);
                    Driver.Tick(60);
                }
                Assert.NotSame(Road, Car.Link());

                // The DPad moves the selection to another light.
                Driver.Press(Buttons.DPadRight);
                float Unused;
                Assert.NotEqual(Light.Position(), World.TrafficManager.GetSelectedPos(out Unused));

                // Wave 1 ends (its ambulance bonus and cool-down) and wave 2 begins.
                Driver.TickUntil(() => Round.WaveNumber >= 2, 3600);

                // Start pauses; Start on the pause menu resumes.
                Driver.Press(Buttons.Start);
                Driver.Tick(1);
                Assert.Equal((GamerPresenceMode)46, GameDriver.Presence());
                Driver.Press(Buttons.Start);

                // The queues overflow: the game's own spawning, far faster than any wave.
                for (int i = 0; i < 80; i++)
                {
                    World.SpawnToQueue();
                }
                Driver.TickUntil(() => Round.Over, 3600);

                // Game over, then A (after its fade) opens name entry: Y for the keyboard, Start
                // accepts and saves the table.
                Driver.TickUntil(() =>
                {
                    Driver.Press(Buttons.A);
                    Driver.Tick(30);
                    return GameDriver.Presence() == GamerPresenceMode.GameOver;
                }, 20);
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
                string LogFile = Directory.GetFiles(Driver.Storage, "LogBook.xml", SearchOption.AllDirectories).Single();
                List<LogBookEntry> Log;
                using (FileStream Stream = File.OpenRead(LogFile))
                {
                    Log = (List<LogBookEntry>)new XmlSerializer(typeof(List<LogBookEntry>)).Deserialize(Stream);
                }
                LogBookEntry Last = Log.Last();
                Assert.Equal(Entry.Name, Last.User);
                Assert.Equal(Entry.Data, Last.Wave);
                Assert.Equal(Entry.Score, Last.Score);
                Assert.Equal(1, Last.Map);
            }
        }
    }
}
