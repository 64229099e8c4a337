// Stand-in for XNA Framework 3.1: RenderTarget2D (GetTexture gives a blank texture of the target's size).
namespace Microsoft.Xna.Framework.Graphics
{
    public class RenderTarget2D
    {
        Texture2D m_Texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public Texture2D GetTexture()
        {
            if (m_Texture == null)
            {
                m_Texture = new Texture2D(Width, Height);
            }
            return m_Texture;
        }
    }
}
