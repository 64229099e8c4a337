// Stand-in for XNA Framework 3.1: VertexStreamCollection (GraphicsDevice.Vertices).
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class VertexStreamCollection
    {
        VertexStream[] m_Streams;

        internal VertexStreamCollection()
        {
            m_Streams = new VertexStream[16];
            for (int i = 0; i < m_Streams.Length; i++)
            {
                m_Streams[i] = new VertexStream();
            }
        }

        public VertexStream this[int index]
        {
            get { return m_Streams[index]; }
        }
    }
}
