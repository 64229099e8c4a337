using System;
using System.IO;
using System.Threading;
using GreenLightProject;
using GreenLightProject.GameGraph;
using GreenLightProject.GameStates;
using LorvoTec;
using Xunit;

namespace GreenLight.Tests
{
    // Reaches the survival state's protected wave members.
    class SurvivalProbe : GameStateGreenSurvival
    {
        public string Load(PropertyNode Root)
        {
            return LoadBasicSurvivalData(Root);
        }

        public WaveDef WaveAt(int n)
        {
            return Wave(n);
        }

        public GameWorld World
        {
            get { return m_WorldList[0]; }
        }

        // The next update starts the next wave.
        public void EndCoolDown()
        {
            m_State = SurvivalState.WaveBonusCoolDown;
            m_StateTimer = new LorvoTec.Timer(0.0f);
        }
    }

    // Runs after the commands queued before it, so it marks the end of the start-up load.
    class SurvivalLoadDone : ThreadCommand
    {
        public ManualResetEventSlim Done = new ManualResetEventSlim();

        public override void Execute()
        {
            Done.Set();
            base.Execute();
        }
    }

    // Single-player survival: the party, the waves of the survival doc, and their road changes.
    public class SurvivalTests
    {
        // A wave with the given keys and values, e.g. WaveNode("Cars", 5).
        static PropertyNode WaveNode(params object[] Keys)
        {
            PropertyNode Wave = new PropertyNode();
            Wave.SetName("Wave");
            for (int i = 0; i < Keys.Length; i += 2)
            {
                Wave.AddStringChild((string)Keys[i], Keys[i + 1].ToString());
            }
            return Wave;
        }

        static PropertyNode SurvivalDoc(params PropertyNode[] Waves)
        {
            PropertyNode Root = new PropertyNode();
            Root.AddStringChild("MapName", "Data\\Design1");
            PropertyNode List = new PropertyNode();
            List.SetName("Waves");
            foreach (PropertyNode Wave in Waves)
            {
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
                WaveNode("Cars", 5, "SpawnInterval", 2, "DisableLinkFromID", 1, "DisableLinkToID", 2),
                WaveNode("Cars", 8)));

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
            string Storage = Path.Combine(Path.GetTempPath(), "glp-survival-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Storage);
            try
            {
                GLPMain Game = new GLPMain();
                Game.IsFixedTimeStep = true;
                Game.Tick();
                SurvivalLoadDone Load = new SurvivalLoadDone();
                ThreadManager.GetInstance().AddCommand(Load);
                Assert.True(Load.Done.Wait(TimeSpan.FromSeconds(30)));

                GameStateGreenSurvival.SeedSingle();
                GameStateGreenSurvival.SurvivalDataFile = "Data\\SurvivalData1";
                GameStateGreenSurvival.SurvivalTable = GLPMain.GetGameDataList()[0].HiScoreTable;
                SurvivalProbe Probe = new SurvivalProbe();
                GameStateStackRequest Request;
                Request.State = Probe;
                Request.Action = GameStateAction.ClearAndPush;
                GameStateStack.GetInstance().AddCommand(Request);
                Game.Tick();

                // A road between two junctions: wave 1 closes it and wave 2 opens it again.
                GameNodeLink Road = null;
                int From = -1;
                foreach (GameNode Node in Probe.World.GameGraph.Nodes())
                {
                    foreach (GameNodeLink Link in Node.m_Links)
                    {
                        if (!Node.IsTerminal() && !Link.DestNode.IsTerminal())
                        {
                            Road = Link;
                            From = Node.ID();
                        }
                    }
                }
                int To = Road.DestNode.ID();
                Probe.Load(SurvivalDoc(
                    WaveNode("Cars", 1, "SpawnInterval", 1, "BonusTime", 10, "DisableLinkFromID", From, "DisableLinkToID", To),
                    WaveNode("EnableLinkFromID", From, "EnableLinkToID", To)));

                Probe.EndCoolDown();
                for (int i = 0; i < 200; i++)
                {
                    Game.Tick();
                }
                Assert.False(Road.Active);

                Probe.EndCoolDown();
                Game.Tick();
                Assert.True(Road.Active);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", null);
                if (Directory.Exists(Storage))
                {
                    Directory.Delete(Storage, true);
                }
            }
        }
    }
}
