// Stand-in for XNA Framework 3.1: Texture2D (a blank texture of a given size).
namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D : Texture
    {
        //! size of the blank placeholder made for a texture loaded from content
        internal const int PlaceholderSize = 64;

        internal Texture2D(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }
}
