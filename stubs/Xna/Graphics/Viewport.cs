// Stand-in for XNA Framework 3.1: Viewport.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Keeps only the pixel rectangle, unlike XNA's Viewport, which also has MinDepth, MaxDepth and
    /// AspectRatio.
    /// </summary>
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
