using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec.Hud
{
    //! a textured rectangle filling the item's size; optional layout key Texture (a TextureManager name)
    public class HudPanel : HudItem
    {
        //! nothing is drawn without a texture
        Texture2D m_Texture;

        //! effect drawn with, or null
        Effect m_Shader;

        //! corners of the texture area shown, 0 to 1
        Vector2 m_UV0 = Vector2.Zero;
        Vector2 m_UV1 = new Vector2(1.0f, 1.0f);

        public void SetTexture(Texture2D Texture)
        {
            m_Texture = Texture;
        }

        public void SetShader(Effect Shader)
        {
            m_Shader = Shader;
        }

        public void SetUVs(Vector2 UV0, Vector2 UV1)
        {
            m_UV0 = UV0;
            m_UV1 = UV1;
        }

        public override void Load(PropertyNode Node)
        {
            base.Load(Node);
            PropertyNode Key = Node.FindChildByName("Texture");
            if (Key != null)
            {
                m_Texture = TextureManager.GetInstance().Texture(Key.GetString());
            }
        }

        public override void Draw(SpriteBatch Batch, float Alpha)
        {
            DrawPart(Batch, Alpha, 1.0f);
        }

        //! draw the left Fraction (0 to 1) of the panel and of its texture area
        protected void DrawPart(SpriteBatch Batch, float Alpha, float Fraction)
        {
            if (m_Texture == null)
                return;

            Vector2 TopLeft = m_Centre - m_Size * 0.5f;
            Rectangle Dest = new Rectangle((int)TopLeft.X, (int)TopLeft.Y, (int)(m_Size.X * Fraction), (int)m_Size.Y);
            Rectangle Source = new Rectangle((int)(m_UV0.X * m_Texture.Width), (int)(m_UV0.Y * m_Texture.Height),
                (int)((m_UV1.X - m_UV0.X) * Fraction * m_Texture.Width), (int)((m_UV1.Y - m_UV0.Y) * m_Texture.Height));

            if (m_Shader != null)
            {
                m_Shader.Begin();
                m_Shader.CurrentTechnique.Passes[0].Begin();
            }
            Batch.Draw(m_Texture, Dest, Source, new Color(DrawColour(Alpha)));
            if (m_Shader != null)
            {
                m_Shader.CurrentTechnique.Passes[0].End();
                m_Shader.End();
            }
        }
    }
}
