using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec.Hud
{
    //! one element of a HudPage, placed by its centre and size; a plain item draws nothing
    public class HudItem
    {
        //! name, unique within its group
        string m_Name;

        //! group, "" when none
        internal string m_Group;

        //! centre and size in screen pixels
        protected Vector2 m_Centre;
        protected Vector2 m_Size;

        //! tint and enabled flag, and the values the layout gives them (restored by Reset)
        Color m_Colour;
        bool m_Enabled;
        Color m_LayoutColour;
        bool m_LayoutEnabled;

        //! fade set through HudGroupUtil, times the page's alpha when drawn
        internal float m_Alpha;

        //! pad the item reads, set through the page or a HudGroupUtil
        internal int m_InputIndex;

        public string Name { get { return m_Name; } }

        //! only enabled items are updated and drawn
        public bool Enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Color Colour { get { return m_Colour; } set { m_Colour = value; } }

        public Vector2 Centre { get { return m_Centre; } }

        public Vector2 Size { get { return m_Size; } }

        //! read the keys every item has: Name and Centre, optional Group, Size, Colour ("r g b a", 0-255) and Enabled
        public virtual void Load(PropertyNode Node)
        {
            m_Name = Node.FindChildByName("Name").GetString();
            m_Centre = Node.FindChildByName("Centre").GetVector2();

            PropertyNode Key = Node.FindChildByName("Group");
            m_Group = (Key != null) ? Key.GetString() : "";

            Key = Node.FindChildByName("Size");
            m_Size = (Key != null) ? Key.GetVector2() : Vector2.Zero;

            m_LayoutColour = Color.White;
            Key = Node.FindChildByName("Colour");
            if (Key != null)
            {
                string[] Parts = Key.GetString().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                m_LayoutColour = new Color(byte.Parse(Parts[0]), byte.Parse(Parts[1]), byte.Parse(Parts[2]), byte.Parse(Parts[3]));
            }

            Key = Node.FindChildByName("Enabled");
            m_LayoutEnabled = (Key != null) ? Key.GetBool() : true;
        }

        //! back to the layout's values, at full alpha
        public virtual void Reset()
        {
            m_Colour = m_LayoutColour;
            m_Enabled = m_LayoutEnabled;
            m_Alpha = 1.0f;
        }

        //! called each frame the page is updated, while enabled
        public virtual void Update(float fDeltaTime)
        {
        }

        //! draw with the page's Alpha
        public virtual void Draw(SpriteBatch Batch, float Alpha)
        {
        }

        //! the tint to draw with: the colour, its alpha faded by the item's and the page's alpha
        protected Vector4 DrawColour(float Alpha)
        {
            Vector4 Col = new Vector4(m_Colour.R, m_Colour.G, m_Colour.B, m_Colour.A) * (1.0f / 255.0f);
            Col.W *= m_Alpha * Alpha;
            return Col;
        }
    }
}
