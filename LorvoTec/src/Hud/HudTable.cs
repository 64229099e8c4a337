using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec.Hud
{
    //! rows of cells filled by the game, drawn down from the item's top-left; layout keys Font (a FontEnum name) and RowHeight
    public class HudTable : HudItem
    {
        List<HudTableRow> m_Rows = new List<HudTableRow>();

        //! font, looked up when drawn
        FontEnum m_Font;

        //! pixels from one row to the next
        float m_RowHeight;

        public List<HudTableRow> Rows { get { return m_Rows; } }

        public override void Load(PropertyNode Node)
        {
            base.Load(Node);
            m_Font = (FontEnum)Enum.Parse(typeof(FontEnum), Node.FindChildByName("Font").GetString());
            m_RowHeight = Node.FindChildByName("RowHeight").GetFloat();
        }

        public override void Draw(SpriteBatch Batch, float Alpha)
        {
            SpriteFont Font = FontManager.GetInstance().Font(m_Font);
            Vector2 Pos = m_Centre - m_Size * 0.5f;
            Vector2 Dim = new Vector2(m_Size.X, m_RowHeight);
            foreach (HudTableRow Row in m_Rows)
            {
                // The row hook may change the cells' colour, e.g. to highlight a row.
                Vector4 Col = DrawColour(Alpha);
                if (Row.CustomDraw != null)
                {
                    Row.CustomDraw.Col = Col;
                    if (Row.CustomDraw.Draw(Row, Pos, Dim, Batch, Col.W))
                        Col = Row.CustomDraw.Col;
                }

                float Width = Dim.X / Row.m_Items.Count;
                for (int i = 0; i < Row.m_Items.Count; i++)
                {
                    HudTableRowItem Item = Row.m_Items[i];
                    string Str = (Item.Type == HudTableRowItemType.Text) ? Item.Text : Item.iValue.ToString();
                    Batch.DrawString(Font, Str, new Vector2(Pos.X + i * Width, Pos.Y), new Color(Col));
                }
                Pos.Y += m_RowHeight;
            }
        }
    }
}
