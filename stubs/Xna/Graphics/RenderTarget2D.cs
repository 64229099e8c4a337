// Stand-in for XNA Framework 3.1: RenderTarget2D (GetTexture gives a blank texture of the target's size).
namespace Microsoft.Xna.Framework.Graphics
{
    public class RenderTarget2D : RenderTarget
    {
        Texture2D m_Texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0, RenderTargetUsage.DiscardContents)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, RenderTargetUsage usage)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0, usage)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : this(graphicsDevice, width, height, numberLevels, format, multiSampleType, multiSampleQuality, RenderTargetUsage.DiscardContents)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage)
            : base(graphicsDevice, width, height, numberLevels, format, multiSampleType, multiSampleQuality, usage)
        {
        }

        public Texture2D GetTexture()
        {
            if (m_Texture == null)
            {
                m_Texture = new Texture2D(GraphicsDevice, Width, Height, LevelCount, TextureUsage.None, Format);
            }
            return m_Texture;
        }
    }
}
