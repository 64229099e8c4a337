/*
 * Holds one graph vertex with a position, rotation, spawn and destination flags, a destination
 * group and a list of outgoing links, and moves it to and from a PropertyNode tree. Loading takes
 * two steps. Load reads the fields and the links, which carry only a TargetID. Fixup runs once
 * every node of the NodeGraph is loaded, resolves each TargetID to a Node and drops any link it
 * cannot resolve. Save calls LinkFix on each link first, so saving rewrites helper directions in
 * place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LorvoTec;

namespace NodeGraphNS
{
    public class Node
    {
        public const float LinkWidth = 0.1f;
        public const float HelperFraction = 0.5f;
        int m_ID;
        Vector2 m_Position;
        float m_Rotation;
        bool m_IsSpawn;
        bool m_IsDestination;
        int m_DestinationGroup;
        /// <summary>
        /// Outgoing links; the node that owns this list is the source of each link, and each
        /// NodeLink names its target.
        /// </summary>
        List<NodeLink> m_Links;
        public int ID { get { return m_ID; } set { } }
        public Vector2 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
        public float Rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; }
        }
        public bool IsSpawn
        {
            get { return m_IsSpawn; }
            set { m_IsSpawn = value; }
        }
        public bool IsDestination
        {
            get { return m_IsDestination; }
            set { m_IsDestination = value; }
        }
        public int DestinationGroup
        {
            get { return m_DestinationGroup; }
            set { m_DestinationGroup = value; }
        }
        /// <summary>
        /// Position starts as the zero vector and IsDestination as false, because C#
        /// zero-initialises any field not set here.
        /// </summary>
        public Node()
        {
            m_Links = new List<NodeLink>();
            m_Rotation = 0.0f;
            m_IsSpawn = false;
            m_DestinationGroup = 0;
        }


        public void SetID(int id)
        {
            m_ID = id;
        }

        public void AddLink(NodeLink link)
        {
            m_Links.Add(link);
        }

        public void RemoveLink(NodeLink link)
        {
            m_Links.Remove(link);
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that add or remove entries change this
        /// node's links.
        /// </summary>
        public List<NodeLink> Links()
        {
            return m_Links;
        }

        /// <summary>
        /// Hit test that is true when wp lies strictly less than 0.2 units from Position. For
        /// example, a node at (1,1) is picked at (1.1,1.1), which is about 0.141 away.
        /// </summary>
        public bool Pick(Vector2 wp)
        {
            if ((m_Position - wp).Length() < 0.2f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares by reference, so a different Node object with the same ID does not count.
        /// </summary>
        public bool LinkedToTarget(Node Target)
        {
            foreach (NodeLink Link in m_Links)
            {
                if (Link.Target == Target)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Each field is overwritten only when its child is present, so missing entries keep their
        /// current values. Loaded links are appended to the existing list and have a null Target
        /// until Fixup runs.
        /// </summary>
        public void Load(PropertyNode Parent)
        {
            PropertyNode node = Parent.FindChildByName("ID");
            if (node != null)
            {
                m_ID = node.GetInt();
            }
            node = Parent.FindChildByName("IsSpawn");
            if (node != null)
            {
                m_IsSpawn = node.GetBool();
            }
            node = Parent.FindChildByName("IsDestination");
            if (node != null)
            {
                m_IsDestination = node.GetBool();
            }
            node = Parent.FindChildByName("DestinationGroup");
            if (node != null)
            {
                m_DestinationGroup = node.GetInt();
            }
            node = Parent.FindChildByName("Position");
            if (node != null)
            {
                m_Position = node.GetVector2();
            }
            node = Parent.FindChildByName("Rotation");
            if (node != null)
            {
                m_Rotation = node.GetFloat();
            }
            node = Parent.FindChildByName("Links");
            if (node != null)
            {
                foreach (PropertyNode linknode in node.Children())
                {
                    // Children of Links with any other name are skipped.
                    if (linknode.GetName() == "Link")
                    {
                        var NewLink = new NodeLink();
                        NewLink.Load(linknode);
                        m_Links.Add(NewLink);
                    }
                }
            }
        }

        /// <summary>
        /// NodeLink.Save reads Target.ID, so Fixup must have resolved every link before this is
        /// called.
        /// </summary>
        public void Save(PropertyNode parent)
        {
            parent.AddIntChild("ID", m_ID);

            var node = new PropertyNode();
            node.SetName("Position");
            node.SetVector2(m_Position);
            parent.AddChild(node);

            node = new PropertyNode();
            node.SetName("Rotation");
            node.SetFloat(m_Rotation);
            parent.AddChild(node);

            parent.AddBoolChild("IsSpawn", m_IsSpawn);
            parent.AddBoolChild("IsDestination", m_IsDestination);
            parent.AddIntChild("DestinationGroup", m_DestinationGroup);


            var LinksNode = new PropertyNode();
            LinksNode.SetName("Links");
            foreach (NodeLink link in m_Links)
            {
                var newnode = new PropertyNode();
                newnode.SetName("Link");
                // Orients the helpers before writing them; this changes the link object itself,
                // not just the saved data.
                LinkFix(link);
                link.Save(newnode);
                LinksNode.AddChild(newnode);
            }
            parent.AddChild(LinksNode);
        }

        /// <summary>
        /// Makes HelpStart point along the source-to-target direction and HelpEnd against it, by
        /// negating either one whose dot product has the wrong sign. Example: source (0,0) and
        /// target (2,0) give diff (1,0). HelpStart (-1,0) has dot -1 and becomes (1,0), and HelpEnd
        /// (1,0) has dot 1 and becomes (-1,0). A helper perpendicular to diff has dot 0 and is left
        /// alone.
        /// </summary>
        public void LinkFix(NodeLink link)
        {
            var diff = link.Target.m_Position - m_Position;
            diff.Normalize();
            if (Vector2.Dot(link.HelpStart, diff) < 0)
            {
                link.HelpStart = -link.HelpStart;
            }
            if (Vector2.Dot(link.HelpEnd, diff) > 0)
            {
                link.HelpEnd = -link.HelpEnd;
            }
        }

        /// <summary>
        /// Needs every node to be in graph already, since a link may point to a node loaded later
        /// in the list. FindByID returns the first node with a matching ID.
        /// </summary>
        public void Fixup(NodeGraph graph)
        {
            foreach (NodeLink link in m_Links)
            {
                // A missing target is logged, and the link is dropped below.
                Node found = graph.FindByID(link.TargetID);
                if (found != null)
                {
                    link.Target = found;
                }
                else
                {
                    Debug.GetInstance().AddText("ER: Fixup Failed! Target: " + link.TargetID.ToString());
                }
            }
            // Removes each link whose Target is still null, which for freshly loaded links means
            // the lookup failed.
            m_Links.RemoveAll(link => link.Target == null);
        }


    }
}
