using System.Collections.Generic;
using GreenLightProject.GameGraph;
using GreenLightProject.Pack;
using LorvoTec;
using NodeGraphNS;
using Xunit;

namespace GreenLight.Tests
{
    // Script steps for the SimpleScript test; each notes its name in the script's context list.
    class RulesStep : SimpleScriptComm
    {
        protected string m_Name;

        public override void Load(PropertyNode ParentNode)
        {
            m_Name = ParentNode.FindChildByName("Name").GetString();
        }

        public override void Setup(SimpleScript Context)
        {
            ((List<string>)Context.ContextData).Add(m_Name);
            m_Finished = true;
        }
    }

    // Blocks until Release is set.
    class RulesBlock : RulesStep
    {
        public static bool Release;

        public RulesBlock()
        {
            m_Sync = true;
        }

        public override void Setup(SimpleScript Context)
        {
            ((List<string>)Context.ContextData).Add(m_Name);
        }

        public override void Update(float fDeltaTime)
        {
            m_Finished = Release;
        }
    }

    // Scoring, routing, score codes and scripts: the game's rules outside the screens.
    public class GameRulesTests
    {
        // A junction (0) east of the centre, a spawn east of it (1), the destination of group 0
        // south (2) and of group 1 north (3). Roads are listed one way, into the junction.
        const string Map =
            "<Map><NodeList>" +
            "<Node><ID>0</ID><Position>0.5 0</Position></Node>" +
            "<Node><ID>1</ID><Position>1.5 0</Position><IsSpawn>true</IsSpawn>" +
            "<Links><Link><TargetID>0</TargetID><HelpStart>-1 0</HelpStart><HelpEnd>1 0</HelpEnd></Link></Links></Node>" +
            "<Node><ID>2</ID><Position>0.5 -1</Position><IsDestination>true</IsDestination><DestinationGroup>0</DestinationGroup>" +
            "<Links><Link><TargetID>0</TargetID><HelpStart>0 1</HelpStart><HelpEnd>0 -1</HelpEnd></Link></Links></Node>" +
            "<Node><ID>3</ID><Position>0.5 1</Position><IsDestination>true</IsDestination><DestinationGroup>1</DestinationGroup>" +
            "<Links><Link><TargetID>0</TargetID><HelpStart>0 -1</HelpStart><HelpEnd>0 1</HelpEnd></Link></Links></Node>" +
            "</NodeList></Map>";

        // The map doc read as the game reads a map, meshed into a game graph and routed.
        static GameNodeGraph LoadMap()
        {
            PropertyDoc Doc;
            using (DocFolder Docs = new DocFolder())
            {
                Doc = PropertyDocCache.GetInstance().PropertyDoc(Docs.Write(Map));
            }

            // The mesh colours the roads with the profile's group colours.
            GameProfile.GetInstance();
            NodeGraph Vanilla = new NodeGraph();
            Vanilla.Load(Doc.GetRoot().FindChildByName("NodeList"));
            GameNodeGraph Graph = new GameGraphMesh().Generate(Vanilla);
            new NavData().Calculate(Graph);
            return Graph;
        }

        [Fact]
        public void NavDataSendsEachGroupToItsOwnDestination()
        {
            GameNodeGraph Graph = LoadMap();
            GameNode Junction = Graph.FindByID(0);
            GameNode Spawn = Graph.FindByID(1);

            Assert.Equal(2, Junction.GetBestLinkFor(0, Spawn, false).DestNode.ID());
            Assert.Equal(3, Junction.GetBestLinkFor(1, Spawn, false).DestNode.ID());
            // The field on a road is the distance left to the group's destination.
            GameNodeLink ToSouth = Junction.GetLinkTo(Graph.FindByID(2));
            GameNodeLink FromSpawn = Spawn.GetLinkTo(Junction);
            Assert.Equal(ToSouth.m_Length, ToSouth.m_GroupDistance[0], 3);
            Assert.Equal(FromSpawn.m_Length + ToSouth.m_Length, FromSpawn.m_GroupDistance[0], 3);
            Assert.True(Junction.GetLinkTo(Graph.FindByID(3)).m_GroupDistance[0] >= 10000f);
        }

        // Drives one car from the spawn until it is scored; returns the node its trip ended at.
        static int Drive(EntityManager Cars, GameNodeGraph Graph, int Group, int Type)
        {
            GameNode Spawn = Graph.FindByID(1);
            Entity Car = Cars.SpawnEntity(Group, Spawn, Type, Spawn.m_Links[0], 0);
            int Arrived = Cars.m_ArrivedEntities;
            int End = -1;
            for (int i = 0; i < 5000 && Cars.m_ArrivedEntities == Arrived; i++)
            {
                Cars.Update(1.0f / 30.0f);
                if (End < 0 && Car.State() == EntityMoveState.EndOfTrip)
                {
                    End = Car.LastLink().DestNode.ID();
                }
            }
            return End;
        }

        [Fact]
        public void CarsScoreOnArrivalWithChainBonusAndAmbulanceMultiplier()
        {
            AudioManager.GetInstance().Initialise("Content\\Audio\\", "AudioProject.xgs");
            AudioManager.GetInstance().LoadBanks();
            GameNodeGraph Graph = LoadMap();
            ScoreCard Card = new ScoreCard(new ScoreFeedback(new Camera()));
            Card.SetActive(true);
            Card.SetAchUpdate(false);
            EntityManager Cars = new EntityManager();
            Cars.m_Score = Card;

            // A car scores its whole seconds on the road; every car takes the same trip.
            Assert.Equal(2, Drive(Cars, Graph, 0, 0));
            int Trip = Card.Score;
            Assert.True(Trip > 0);
            for (int i = 1; i < 9; i++)
            {
                Drive(Cars, Graph, 0, 0);
            }
            Assert.Equal(9 * Trip, Card.Score);

            // The tenth car of one group in a row adds 1000.
            Drive(Cars, Graph, 0, 0);
            Assert.Equal(10 * Trip + 1000, Card.Score);

            // An ambulance scores nothing itself, breaks the chain and doubles what follows.
            Assert.Equal(3, Drive(Cars, Graph, 1, 1));
            Assert.Equal(10 * Trip + 1000, Card.Score);
            Assert.Equal(2, Card.Mult);
            Drive(Cars, Graph, 0, 0);
            Assert.Equal(12 * Trip + 1000, Card.Score);
            Assert.Equal(1, Card.m_CarSequence[0]);
            Assert.Equal(12, Card.SocredCars);
        }

        [Fact]
        public void AScoreCodeUnpacksOnlyForItsOwnName()
        {
            string Code = new ScorePacker().Pack("Alice", 25000);
            uint Score;

            Assert.True(new ScorePacker().Unpack("Alice", Code.ToLower(), out Score));
            Assert.Equal(25000u, Score);
            Assert.False(new ScorePacker().Unpack("Bobby", Code, out Score));
            Assert.Equal(0u, Score);
        }

        // A zero score, a remainder under the letters picked for it, and a quotient past 154.
        [Theory]
        [InlineData("Alice", 0u)]
        [InlineData("Tom", 200u)]
        [InlineData("Player", 27500u)]
        public void AScoreCodeUnpacksToItsScore(string Name, uint Score)
        {
            uint Unpacked;

            Assert.True(new ScorePacker().Unpack(Name, new ScorePacker().Pack(Name, Score), out Unpacked));
            Assert.Equal(Score, Unpacked);
        }

        [Fact]
        public void ScriptStepsRunInOrderAndABlockingStepHoldsTheNext()
        {
            PropertyNode Root = new PropertyNode();
            foreach (string Step in new string[] { "RulesStep:first", "RulesBlock:wait", "RulesStep:after" })
            {
                PropertyNode Node = new PropertyNode();
                Node.SetName(Step.Split(':')[0]);
                Node.AddStringChild("Name", Step.Split(':')[1]);
                Root.AddChild(Node);
            }
            List<string> Ran = new List<string>();
            SimpleScript Script = new SimpleScript("GreenLight.Tests.");
            Script.ContextData = Ran;
            Script.Load(Root);
            RulesBlock.Release = false;

            Script.Update(0.1f);
            Script.Update(0.1f);
            Assert.Equal(new string[] { "first", "wait" }, Ran);

            RulesBlock.Release = true;
            Script.Update(0.1f);
            Script.Update(0.1f);
            Assert.Equal(new string[] { "first", "wait", "after" }, Ran);
        }
    }
}
