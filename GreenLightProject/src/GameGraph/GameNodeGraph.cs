namespace GreenLightProject.GameGraph
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using LorvoTec;

    /// <summary>
    /// The main node graph for an area.
    /// </summary>
    internal class GameNodeGraph
    {
        /// <summary>
        /// A list of all the nodes that make up the game graph.
        /// </summary>
        private List<GameNode> m_Nodes;

        /// <summary>
        /// A list of terminal nodes.
        /// </summary>
        private List<GameNode> m_DestTerminals;

        /// <summary>
        /// The spawn terminal nodes.
        /// </summary>
        private List<GameNode> m_SpawnTerminals;

        /// <summary>
        /// Gets or sets the node closest to the centre.
        /// </summary>
        private GameNode m_CentreNode;

        /// <summary>
        /// Gets the node closest to the center - always node id 0.
        /// </summary>
        public GameNode Centre
        {
            get { return m_CentreNode; }
        }

        public List<GameNode> DestTerminals
        {
            get { return this.m_DestTerminals; }
        }

        /// <summary>
        /// Initializes a new instance of the GameNodeGraph class.
        /// </summary>
        /// <param name="capacity">The initial capacity for the list of nodes.</param>
        public GameNodeGraph(int capacity)
        {
            m_Nodes = new List<GameNode>(capacity);
            m_DestTerminals = new List<GameNode>(4);
            m_SpawnTerminals = new List<GameNode>(4);
        }

        /// <summary>
        /// Initialises the graph; postponed until after the node list has been constructed.
        /// </summary>
        public void Init()
        {
            // The start value only needs to be larger than any node's distance from the origin;
            // with no nodes, nearest stays null.
            float Dist = 1000000f;
            GameNode nearest = null;
            foreach (GameNode node in Nodes())
            {
                Vector2 pos = node.Position();
                float dist = pos.Length();
                if (Dist > dist)
                {
                    nearest = node;
                    Dist = dist;
                }
            }
            m_CentreNode = nearest;
            // In the new layouts all graphs are centred on node 0.
            m_CentreNode = FindByID(0);
        }

        /// <summary>
        /// Only junctions with more than two active links get a light; pass-through nodes are set
        /// green from every entrance. Terminals get neither.
        /// </summary>
        public void CreateTrafficLights(TrafficLightManager manager)
        {
            foreach (GameNode node in m_Nodes)
            {
                if (!node.IsTerminal())
                {
                    if (node.CountValidLinks() > 2)
                    {
                        TrafficLight traffic = new TrafficLight(node);
                        manager.AddTrafficLight(traffic);
                    }
                    else
                    {
                        node.SetGreenForAll(true);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the list of all nodes in the graph.
        /// </summary>
        /// <returns>The list of nodes.</returns>
        /// <remarks>Must not be changed.</remarks>
        public List<GameNode> Nodes()
        {
            return m_Nodes;
        }

        /// <summary>
        /// Adds a terminal node to the list of destination terminals.
        /// </summary>
        /// <param name="node">The node to add. This can be a spawn node as well.</param>
        public void AddTerminalNode(GameNode node)
        {
            if( node.IsSpawn() )
            {
                m_SpawnTerminals.Add(node);
            }
            // A node can be both a spawn and a destination, so the two checks are independent; -1
            // marks a node that is not a destination.
            if( node.TerminalGroup() != -1 )
            {
                m_DestTerminals.Add(node);
            }
        }

        /// <summary>
        /// Gets the number of spawing terminal nodes in this graph.
        /// </summary>
        /// <returns>Count of spawn terminals.</returns>
        public int SpawnTerminalCount()
        {
            return m_SpawnTerminals.Count;
        }

        /// <summary>
        /// Gets a spawn terminal node.
        /// </summary>
        /// <param name="Index">The index of the requested node.</param>
        /// <returns>The spawn terminal node.</returns>
        public GameNode SpawnTerminal(int Index)
        {
            return m_SpawnTerminals[Index];
        }

        /// <summary>
        /// Copies the destination terminal nodes for a particular group into a new list.
        /// </summary>
        /// <param name="List">The list to copy into.</param>
        /// <param name="Group">The destination terminal group to copy for.</param>
        public void FillDestTerminal(List<GameNode> List, int Group)
        {
            // Appends to the caller's list without clearing it.
            foreach(GameNode node in m_DestTerminals)
            {
                if (node.TerminalGroup() == Group)
                {
                    List.Add(node);
                }
            }
        }

        /// <summary>
        /// Adds a node to the graph.
        /// </summary>
        /// <param name="node">The node to add.</param>
        public void AddNode(GameNode node)
        {
            m_Nodes.Add(node);
        }

        /// <summary>
        /// Locates a game node by its unique ID.
        /// </summary>
        /// <param name="id">The id of the node.</param>
        /// <returns>The node that has the given ID.</returns>
        public GameNode FindByID(int id)
        {
            // Linear search over all nodes; returns null when the ID is not present.
            foreach (GameNode node in m_Nodes)
            {
                if (node.ID() == id)
                {
                    return node;
                }
            }
            return null;
        }
       
        /// <summary>
        /// Draws the debug line representation of this graph.
        /// </summary>
        /// <param name="batch">The sprite batch for the draw.</param>
        /// <param name="cam">The game camera.</param>
        public void DebugDraw(SpriteBatch batch, Camera cam)
        {
            foreach (GameNode node in m_Nodes)
            {
                node.DebugDraw(batch, cam);
            }
        }
    }
}
