// Stand-in for XNA Framework 3.1: VertexStreamCollection (GraphicsDevice.Vertices).
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class VertexStreamCollection
    {
        internal VertexStreamCollection()
        {
        }

        public VertexStream this[int index]
        {
            // Index ignored, a fresh stream each call; XNA keeps one per index.
            get { return new VertexStream(); }
        }
    }
}
