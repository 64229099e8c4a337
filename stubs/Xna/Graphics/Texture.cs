// Stand-in for XNA Framework 3.1: Texture.
namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture
    {
    }
}
