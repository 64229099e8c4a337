// Stand-in for XNA Framework 3.1: ResolveTexture2D.
namespace Microsoft.Xna.Framework.Graphics
{
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format)
        {
        }
    }
}
