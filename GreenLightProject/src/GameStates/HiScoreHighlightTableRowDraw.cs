/*
 * A row custom draw for the hi score table that copies its configured alpha into the inherited
 * Col's W channel and returns true; only the W component of the stored colour is used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec.Hud;

namespace GreenLightProject.GameStates
{
    class HiscoreHighlightTableRowDraw : HudTableRowCustomDraw
    {
        Vector4     m_HighLightCol;
        
        public HiscoreHighlightTableRowDraw(Vector4 col)
        {
            m_HighLightCol = col;
        }

        public override bool Draw(HudTableRow Row, Vector2 Pos, Vector2 Dim, SpriteBatch Batch, float Alpha)
        {
            //  Enhance the alpha channel
            Col.W = m_HighLightCol.W;

            return (true);
        }
    }
}
