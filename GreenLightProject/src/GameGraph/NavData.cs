/*
 * Fills route-cost fields on the game node graph. Calculate visits terminal groups 0 to 3,
 * collects each group's destination terminals, and runs WaveDistance for any group that has some.
 * WaveDistance floods outward from those terminals, using each node's m_TempDist as scratch, and
 * writes into every link's m_GroupDistance[group] the cost of reaching the group by leaving along
 * that link. WaveDistanceCentre does a similar flood from graph.Centre into each node's
 * DistCentre. Both floods are queue-based relaxations that re-enqueue a node whenever a cheaper
 * cost reaches it, so with non-negative link lengths they settle on shortest distances over active
 * links.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LorvoTec;

namespace GreenLightProject.GameGraph
{
    class NavData
    {
        public NavData()
        {
        }

        public void Calculate(GameNodeGraph graph)
        {
            List<GameNode> terms = new List<GameNode>();

            // Four groups, matching the m_GroupDistance indices written below.
            for (int i = 0; i < 4; i++)
            {
                terms.Clear();
                
                graph.FillDestTerminal(terms, i);

                if (terms.Count > 0)
                {
                    WaveDistance(graph, terms);
                }
            }
        }


        // Generates the cost fields for the terminals of one terminal group
        private void WaveDistance(GameNodeGraph graph, List<GameNode> Terms)
        {
            // The group is taken from the first terminal, so every terminal in the list is treated
            // as belonging to it.
            int terminalGroup = Terms[0].TerminalGroup();

            // The 10000 sentinel marks a node or link the flood has not reached; the fill pass
            // below looks for it.
            float dist = 10000f;

            // Reset the cost fields

            foreach (GameNode n in graph.Nodes())
            {
                n.m_TempDist = dist;

                foreach (GameNodeLink link in n.m_Links)
                {
                    link.m_GroupDistance[terminalGroup] = dist;     // Groups currently hard coded to 0..3
                }
            }

            /////////////// Apply the costs

            Queue<GameNode> que = new Queue<GameNode>();

            // Initialise the queue
            foreach (GameNode n in Terms)
            {
                n.m_TempDist = 0;                 // We are already at the terminal so don't need to add the cost
                // Every terminal is seeded at once, so each node ends with its distance to the
                // nearest terminal of the group.
                que.Enqueue(n);
            }

            while (que.Count > 0)
            {
                GameNode node0 = que.Dequeue();

                foreach (GameNodeLink link0 in node0.m_Links)
                {
                    if (link0.Active)
                    {
                        // Cost from link0's destination to the terminals when going through node0:
                        // node0's distance plus this link's length.
                        float cost = node0.m_TempDist + link0.m_Length;

                        // Set the field for the destiation.  When it's reached we can just finish
                        GameNodeLink reverseLink = link0.DestNode.GetLinkTo(node0);

                            if ((cost < reverseLink.m_GroupDistance[terminalGroup]) && (node0.m_TempDist != link0.m_GroupDistance[terminalGroup])) 
                            // second condition required to prevent inifinite loops going back on the node
                            {
                                // The reverse link leads from the destination back to node0, so
                                // its field holds the cost of leaving the destination that way.
                                reverseLink.m_GroupDistance[terminalGroup] = cost;
                            }

                            GameNode node1 = link0.DestNode;

                            // Inactive links neither pass on cost nor receive it; a node is queued
                            // again only when its distance improves.
                            if (node1.m_TempDist > cost)
                            {
                                node1.m_TempDist = cost;
                                que.Enqueue(node1);
                            }

                    }
                }
            }

            // Make sure all the distance fields are set
            // And stop train terminal outbound routes being sent into the centre

            for (int i = 0; i < 4; i++)
            {

                foreach (GameNode node0 in graph.Nodes())
                {
                    foreach (GameNodeLink link0 in node0.m_Links)
                    {
                        if ((link0.Active) && (link0.m_GroupDistance[terminalGroup] >= dist))
                        {
                            float modDis = 10000f;
                            foreach (GameNodeLink link1 in link0.DestNode.m_Links)
                            {
                                // The link leading straight back to node0 is skipped.
                                if (link1.DestNode != node0)
                                {
                                    if (modDis > link1.m_GroupDistance[terminalGroup])
                                        modDis = link1.m_GroupDistance[terminalGroup];
                                }
                            }

                            link0.m_GroupDistance[terminalGroup] = modDis + link0.m_Length;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static, single-source version: distances spread from graph.Centre over active links into
        /// DistCentre.
        /// </summary>
        public static void WaveDistanceCentre(GameNodeGraph graph)
        {
            

            float dist = 10000f;

            // Reset the distance fields
            foreach (GameNode n in graph.Nodes())
            {
                // The 10000 sentinel is replaced as soon as any cheaper path reaches the node.
                n.DistCentre = dist;
            }

            

            /////////////// Apply the costs

            Queue<GameNode> que = new Queue<GameNode>();

            que.Enqueue(graph.Centre);

            graph.Centre.DistCentre = 0;
            
            while (que.Count > 0)
            {
                GameNode node0 = que.Dequeue();

                foreach (GameNodeLink link0 in node0.m_Links)
                {
                    if (link0.Active)
                    {
                        float cost = node0.DistCentre + link0.m_Length;

                        GameNode node1 = link0.DestNode;

                        if (node1.DistCentre > cost)
                        {
                            node1.DistCentre = cost;
                            que.Enqueue(node1);
                        }

                    }
                }
            }
        }

    }
}
