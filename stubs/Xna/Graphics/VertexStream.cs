// Stand-in for XNA Framework 3.1: VertexStream (accepts a source).
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class VertexStream
    {
        internal VertexStream()
        {
        }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
        }
    }
}
