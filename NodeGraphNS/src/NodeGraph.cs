/*
 * Keeps the list of graph nodes and offers lookups by reference, ID, picked position or helper
 * direction, plus loading and saving of the whole graph. Load builds every node first and only
 * then calls Fixup on each, so links can resolve targets anywhere in the list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LorvoTec;

namespace NodeGraphNS
{
    public class NodeGraph
    {
        List<Node> m_Nodes;
        public NodeGraph()
        {
            m_Nodes = new List<Node>();


        }
        public void AddNode(Node node)
        {
            m_Nodes.Add(node);
        }

        /// <summary>
        /// Only the list entry is removed; links in other nodes that target this node stay as they
        /// are.
        /// </summary>
        public void RemoveNode(Node node)
        {
            m_Nodes.Remove(node);
        }

        public List<Node> Nodes()
        {
            return m_Nodes;
        }
        public bool NodeExisits(Node FindNode)
        {
            foreach (Node node in m_Nodes)
            {
                if (node == FindNode)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search; with duplicate IDs the earliest node in list order is returned, and null
        /// when none matches.
        /// </summary>
        public Node FindByID(int id)
        {
            foreach (Node node in m_Nodes)
            {
                if (node.ID == id)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first node in list order within Node.Pick's radius, so overlapping nodes
        /// resolve to the earlier one.
        /// </summary>
        public Node Pick(Vector2 wp)
        {
            foreach (Node node in m_Nodes)
            {
                if (node.Pick(wp))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a link attached to TestNode at helper direction vec. It first checks TestNode's
        /// outgoing links by HelpStart, then every node's links into TestNode by HelpEnd. rnode is
        /// the node that owns the found link. Vectors are compared exactly, so vec must equal the
        /// stored value.
        /// </summary>
        public bool IsLinked(Node TestNode, Vector2 vec, out NodeLink rlink, out Node rnode)
        {
            foreach (NodeLink Link in TestNode.Links())
            {
				if( Link.HelpStart == vec )
				{
                    rlink = Link;
                    rnode = TestNode;
                    return true;
				}
			}
			foreach( Node node in m_Nodes )
			{
				foreach (NodeLink Link in node.Links())
				{
					if( Link.Target == TestNode && Link.HelpEnd == vec )
					{
                        rlink = Link;
                        rnode = node;
						return true;
					}
				}
			}
            rlink = null;
            rnode = null;
			return false;
        }
        public void Load(PropertyNode parent)
        {
            // Existing nodes are discarded, and only children named Node become nodes.
            m_Nodes.Clear();
            foreach (PropertyNode node in parent.Children())
            {
                if (node.GetName() == "Node")
                {
                    Node newnode = new Node();
                    newnode.Load(node);
                    m_Nodes.Add(newnode);
                }
            }
			Debug.GetInstance().AddText( "Loaded Nodes: " + m_Nodes.Count.ToString() );
            foreach (Node node in m_Nodes)
            {
                node.Fixup(this);
            }
        }

        /// <summary>
        /// Node.Save runs LinkFix, so saving can change the helper vectors of nodes still in
        /// memory.
        /// </summary>
        public void Save(PropertyNode parent)
        {
            foreach (Node node in m_Nodes)
            {
                var newnode = new PropertyNode();
                newnode.SetName("Node");
                node.Save(newnode);
                parent.AddChild(newnode);
            }
        }
    }
}
