// Stand-in for XNA Framework 3.1: SurfaceFormat.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color = 1
    }
}
