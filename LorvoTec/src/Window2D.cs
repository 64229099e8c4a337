using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace LorvoTec
{
    //defines a 2d window
    public class Window2D
    {
        private Vector2 m_Position;
        private Vector2 m_Size;
        private SpriteBatch m_SpriteBatch;
        private Vector2 m_WindowBR;

        public Window2D()
        {
            // The default window covers the full 1280x720 screen from the origin.
            SetSize(new Vector2(0.0f, 0.0f), new Vector2(1280.0f, 720.0f));
        }

        public void SetSize(Vector2 Pos, Vector2 Size)
        {
            m_Position = Pos;
            m_Size = Size;
            // The bottom-right corner is stored so that AddSprite can test against it without
            // adding again.
            m_WindowBR = m_Position + Size;
        }

        //initialise
        public void Init(GraphicsDevice Graphics)
        {
            m_SpriteBatch = new SpriteBatch(Graphics);
        }

        //begin sprites
        public void Begin() { m_SpriteBatch.Begin(); }

        //end sprites
        public void End() { m_SpriteBatch.End(); }

        //add a sprite to the window to draw this frame
        public void AddSprite(Texture2D Sprite, Vector2 Pos, Vector2 Size, Rectangle? SrcRect, Color Col)
        {
            // The draw position is relative to the window's top-left corner.
            Vector2 GlobalPos = Pos + m_Position;

            //skip sprites that reach outside the window
            Vector2 BR = GlobalPos + Size;
            // A sprite is dropped completely if any part lies outside the window, and there is no
            // clipping. Touching an edge is allowed.
            if (BR.X > m_WindowBR.X) return;
            if (BR.Y > m_WindowBR.Y) return;
            if (GlobalPos.X < m_Position.X) return;
            if (GlobalPos.Y < m_Position.Y) return;

            //now actually add it
            Rectangle DestRect = new Rectangle((int)GlobalPos.X, (int)GlobalPos.Y, (int)Size.X, (int)Size.Y);
            m_SpriteBatch.Draw(Sprite, DestRect, SrcRect, Col);
        }

    }
}
