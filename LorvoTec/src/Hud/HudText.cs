using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec.Hud
{
    //! a line of text centred on the item's centre; layout keys Font (a FontEnum name) and optional Text
    public class HudText : HudItem
    {
        //! the text shown, also filled directly through GetFormat
        StringFormat m_Format = new StringFormat();

        //! the layout's text (restored by Reset)
        string m_LayoutText;

        //! font, looked up when drawn (the fonts are registered after the first pages load)
        FontEnum m_Font;

        public string Text
        {
            get { return m_Format.c_str().ToString(); }
            set
            {
                m_Format.Reset();
                m_Format.AddFormatString(value);
            }
        }

        //! the format the text is built in
        public StringFormat GetFormat()
        {
            return m_Format;
        }

        public SpriteFont GetFont()
        {
            return FontManager.GetInstance().Font(m_Font);
        }

        public override void Load(PropertyNode Node)
        {
            base.Load(Node);
            m_Font = (FontEnum)Enum.Parse(typeof(FontEnum), Node.FindChildByName("Font").GetString());
            PropertyNode Key = Node.FindChildByName("Text");
            m_LayoutText = (Key != null) ? Key.GetString() : "";
        }

        public override void Reset()
        {
            base.Reset();
            Text = m_LayoutText;
        }

        public override void Draw(SpriteBatch Batch, float Alpha)
        {
            SpriteFont Font = GetFont();
            StringBuilder Str = m_Format.c_str();
            Batch.DrawString(Font, Str, m_Centre - Font.MeasureString(Str) * 0.5f, new Color(DrawColour(Alpha)));
        }
    }
}
