/*
 * Tests map loading. Map XML written by DocFolder is read through the PropertyDocCache singleton,
 * and its NodeList is loaded into a NodeGraph, which turns each link's TargetID into a reference
 * to the target node. The tests also save a graph into a PropertyNode and reload it, and check
 * that a link to an absent ID is logged through Trace and dropped. The last test checks the cache:
 * one instance per name, and a failed load leaves no entry, so a later write under the same name
 * still loads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LorvoTec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NodeGraphNS;
using Xunit;

namespace GreenLight.Tests
{
    // Map docs read through PropertyDocCache into a NodeGraph, and the graph written back.
    public class NodeGraphTests : IDisposable
    {
        // Three nodes: a junction at the centre, a spawn east and a destination south, linked both ways.
        const string Map =
            "<Map><NodeList>" +
            "<Node><ID>0</ID><Position>0 0</Position><Rotation>0.5</Rotation>" +
            "<Links><Link><TargetID>1</TargetID><HelpStart>1 0</HelpStart><HelpEnd>-1 0</HelpEnd><Type>Normal</Type></Link>" +
            "<Link><TargetID>2</TargetID><HelpStart>0 -1</HelpStart><HelpEnd>0 1</HelpEnd><Type>Curved</Type></Link></Links></Node>" +
            "<Node><ID>1</ID><Position>2 0</Position><IsSpawn>true</IsSpawn>" +
            "<Links><Link><TargetID>0</TargetID><HelpStart>-1 0</HelpStart><HelpEnd>1 0</HelpEnd></Link></Links></Node>" +
            "<Node><ID>2</ID><Position>0 -2.5</Position><IsDestination>true</IsDestination><DestinationGroup>1</DestinationGroup>" +
            "<Links><Link><TargetID>0</TargetID><HelpStart>0 1</HelpStart><HelpEnd>0 -1</HelpEnd></Link></Links></Node>" +
            "<Comment>not a node</Comment>" +
            "</NodeList></Map>";

        /// <summary>
        /// One folder per test instance, released in Dispose.
        /// </summary>
        readonly DocFolder m_Docs = new DocFolder();

        public void Dispose()
        {
            m_Docs.Dispose();
        }

        static NodeGraph LoadGraph(string docName)
        {
            // Goes through the cache, so loading the same name twice reads one shared doc.
            PropertyDoc doc = PropertyDocCache.GetInstance().PropertyDoc(docName);
            NodeGraph graph = new NodeGraph();
            graph.Load(doc.GetRoot().FindChildByName("NodeList"));
            return graph;
        }

        [Fact]
        public void MapDocLoadsNodesAndResolvesLinks()
        {
            NodeGraph graph = LoadGraph(m_Docs.Write(Map));

            // NodeList has four children, but the Comment element does not become a node, leaving
            // three.
            Assert.Equal(3, graph.Nodes().Count);
            Node centre = graph.FindByID(0), east = graph.FindByID(1), south = graph.FindByID(2);
            Assert.Equal(0.5f, centre.Rotation);
            Assert.Equal(new Vector2(2, 0), east.Position);
            Assert.Equal(new Vector2(0, -2.5f), south.Position);
            Assert.True(east.IsSpawn && !east.IsDestination);
            Assert.True(south.IsDestination && south.DestinationGroup == 1);

            // Links keep their document order, and Target is the loaded node object itself, as
            // Assert.Same requires.
            Assert.Same(east, centre.Links()[0].Target);
            Assert.Same(south, centre.Links()[1].Target);
            Assert.Same(centre, east.Links()[0].Target);
            Assert.Equal(new Vector2(0, -1), centre.Links()[1].HelpStart);
            Assert.Equal(new Vector2(0, 1), centre.Links()[1].HelpEnd);
            Assert.Equal(LinkType.Normal, centre.Links()[0].Type);
            Assert.Equal(LinkType.Curved, centre.Links()[1].Type);
        }

        [Fact]
        public void SaveThenLoadGivesTheSameNetwork()
        {
            NodeGraph graph = LoadGraph(m_Docs.Write(Map));
            PropertyNode saved = new PropertyNode();
            saved.SetName("NodeList");
            // Saves into a PropertyNode named like the doc's NodeList, the shape Load reads, so
            // the copy loads straight from memory.
            graph.Save(saved);

            NodeGraph copy = new NodeGraph();
            copy.Load(saved);

            Assert.Equal(graph.Nodes().Count, copy.Nodes().Count);
            foreach (Node node in graph.Nodes())
            {
                Node other = copy.FindByID(node.ID);
                Assert.Equal(node.Position, other.Position);
                Assert.Equal(node.Rotation, other.Rotation);
                Assert.Equal(node.IsSpawn, other.IsSpawn);
                Assert.Equal(node.IsDestination, other.IsDestination);
                Assert.Equal(node.DestinationGroup, other.DestinationGroup);
                Assert.Equal(node.Links().Count, other.Links().Count);
                for (int i = 0; i < node.Links().Count; i++)
                {
                    // Targets must resolve to the copy's own nodes, not to the nodes of the graph
                    // it was saved from.
                    Assert.Same(copy.FindByID(node.Links()[i].Target.ID), other.Links()[i].Target);
                    Assert.Equal(node.Links()[i].HelpStart, other.Links()[i].HelpStart);
                    Assert.Equal(node.Links()[i].HelpEnd, other.Links()[i].HelpEnd);
                    Assert.Equal(node.Links()[i].Type, other.Links()[i].Type);
                }
            }
        }

        /// <summary>
        /// Keeps each WriteLine message whole so the test can match the exact log line; Write
        /// output is ignored.
        /// </summary>
        class Lines : TraceListener
        {
            public List<string> Written = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { Written.Add(message); }
        }

        [Fact]
        public void LinkToMissingIdIsLoggedAndDroppedSoTheGraphSaves()
        {
            // Node 3 has one link, to ID 99, and no node 99 exists.
            string name = m_Docs.Write(
                "<Map><NodeList><Node><ID>3</ID><Links><Link><TargetID>99</TargetID></Link></Links></Node></NodeList></Map>");
            Lines log = new Lines();
            // Trace.Listeners is process-wide. Removing the listener in finally keeps it from
            // collecting other tests' output even when an assert fails.
            Trace.Listeners.Add(log);
            try
            {
                NodeGraph graph = LoadGraph(name);
                Assert.Empty(graph.FindByID(3).Links());
                // Save must run without error once the unresolved link has been removed.
                graph.Save(new PropertyNode());
            }
            finally
            {
                Trace.Listeners.Remove(log);
            }
            Assert.Contains("ER: Fixup Failed! Target: 99", log.Written);
        }

        [Fact]
        public void CacheGivesOneInstanceAndDoesNotCacheAMissingDoc()
        {
            string name = m_Docs.Write(Map);
            // A second request for the same name returns the first instance.
            Assert.Same(PropertyDocCache.GetInstance().PropertyDoc(name), PropertyDocCache.GetInstance().PropertyDoc(name));

            // The GUID makes the name unique, so no earlier test or run can have cached or written
            // it.
            string id = "Missing" + Guid.NewGuid().ToString("N");
            string missing = "Data\\" + id;
            Assert.Throws<ContentLoadException>(() => PropertyDocCache.GetInstance().PropertyDoc(missing));
            // The failed load leaves no entry, so the next request tries the file again.
            Assert.Null(PropertyDocCache.GetInstance().Find(missing));

            // Once the file exists, the same name loads.
            m_Docs.Write("<Doc><Value>7</Value></Doc>", id);
            // Writing under the id creates the file behind "Data\" plus that id, and the same name
            // now loads with value 7.
            Assert.Equal(7, PropertyDocCache.GetInstance().PropertyDoc(missing).GetRoot().FindChildByName("Value").GetInt());
        }
    }
}
