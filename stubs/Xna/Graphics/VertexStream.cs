// Stand-in for XNA Framework 3.1: VertexStream (remembers the source set).
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class VertexStream
    {
        internal VertexStream()
        {
        }

        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vb;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }
}
