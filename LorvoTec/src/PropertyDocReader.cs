using System.Xml.Linq;
using Microsoft.Xna.Framework.Content;

namespace LorvoTec
{
    //! reads a data doc's XML: each element a node, its tag the node's name, its text the value
    public class PropertyDocReader : ContentTypeReader<PropertyDoc>
    {
        protected override PropertyDoc Read(ContentReader input, PropertyDoc existingInstance)
        {
            XDocument xml = XDocument.Load(input.BaseStream);
            return new PropertyDoc(ReadNode(xml.Root));
        }

        //! build the node of one element and, in order, of its child elements
        static PropertyNode ReadNode(XElement Element)
        {
            PropertyNode node = new PropertyNode();
            node.SetName(Element.Name.LocalName);
            // Only the element's own text is its value; the text of its children is theirs.
            string text = "";
            foreach (XNode child in Element.Nodes())
            {
                if (child is XText)
                {
                    text += ((XText)child).Value;
                }
            }
            node.SetValue(text.Trim());
            foreach (XElement child in Element.Elements())
            {
                node.AddChild(ReadNode(child));
            }
            return node;
        }
    }
}
