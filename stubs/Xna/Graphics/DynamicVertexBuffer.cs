// Stand-in for XNA Framework 3.1: DynamicVertexBuffer (keeps the data it is given).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class DynamicVertexBuffer : VertexBuffer
    {
        public DynamicVertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
            : base(graphicsDevice, sizeInBytes, usage)
        {
        }

        public DynamicVertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
            : base(graphicsDevice, vertexType, elementCount, usage)
        {
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            m_Store.Write(0, data, startIndex, elementCount, 0);
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride, SetDataOptions options) where T : struct
        {
            m_Store.Write(offsetInBytes, data, startIndex, elementCount, vertexStride);
        }
    }
}
