using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec.Hud
{
    //! a game hook that draws behind a table row; the table sets Col to the row's colour before Draw
    public abstract class HudTableRowCustomDraw
    {
        //! colour of the row's cells; used when Draw returns true
        public Vector4 Col;

        //! Pos is the row's top-left, Dim its size, Alpha the table's alpha
        public abstract bool Draw(HudTableRow Row, Vector2 Pos, Vector2 Dim, SpriteBatch Batch, float Alpha);
    }
}
