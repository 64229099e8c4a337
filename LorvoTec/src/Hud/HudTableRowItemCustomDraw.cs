using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec.Hud
{
    //! a game hook that draws one table cell; Pos is the cell's top-left, Dim its size, Col its colour
    public abstract class HudTableRowItemCustomDraw
    {
        public abstract bool Draw(HudTableRowItem RowItem, Vector2 Pos, Vector2 Dim, SpriteBatch Batch, Vector4 Col);
    }
}
