/*
 * Describes one directed link, with its target, the helper directions at each end, a type and a
 * Generated flag, and stores these in a PropertyNode.
 */
using System;
using Microsoft.Xna.Framework;
using LorvoTec;

namespace NodeGraphNS
{
    public enum LinkType
    {
        Normal,
        Curved
    }

    public class NodeLink
    {
        public LinkType Type;
        public int TargetID;
        public Node Target;
        public Vector2 HelpStart;
        public Vector2 HelpEnd;
        public bool Generated;
        /// <summary>
        /// Builds the reverse link. The helpers are swapped so the old end becomes the new start,
        /// NewTarget becomes the target, and Generated is set.
        /// </summary>
        public NodeLink Invert(Node NewTarget)
        {
            NodeLink NewLink = new NodeLink();
            NewLink.Type = Type;
            NewLink.Target = NewTarget;
            NewLink.TargetID = NewTarget.ID;
            NewLink.HelpEnd = HelpStart;
            NewLink.HelpStart = HelpEnd;
            NewLink.Generated = true;
            return NewLink;
        }
        /// <summary>
        /// Target is left unset here and is resolved later from TargetID by Node.Fixup. Enum.Parse
        /// throws ArgumentException if Type holds no LinkType name. Generated is neither loaded nor
        /// saved, so it reads false after loading.
        /// </summary>
        public void Load(PropertyNode Parent)
        {
            PropertyNode PropNode = Parent.FindChildByName("Type");
            if (PropNode != null)
            {
                Type = (LinkType)Enum.Parse(typeof(LinkType), PropNode.GetString());
            }
            PropNode = Parent.FindChildByName("HelpStart");
            if (PropNode != null)
            {
                HelpStart = PropNode.GetVector2();
            }
            PropNode = Parent.FindChildByName("HelpEnd");
            if (PropNode != null)
            {
                HelpEnd = PropNode.GetVector2();
            }
            PropNode = Parent.FindChildByName("TargetID");
            if (PropNode != null)
            {
                TargetID = PropNode.GetInt();
            }
        }
        public void Save(PropertyNode linknode)
        {
            // Writes Target.ID rather than TargetID, so Target must be non-null.
            linknode.AddIntChild("TargetID", Target.ID);
            PropertyNode node = new PropertyNode();
            node.SetName("HelpStart");
            node.SetVector2(HelpStart);
            linknode.AddChild(node);
            node = new PropertyNode();
            node.SetName("HelpEnd");
            node.SetVector2(HelpEnd);
            linknode.AddChild(node);
            linknode.AddStringChild("Type", Type.ToString());
        }

    }
}
