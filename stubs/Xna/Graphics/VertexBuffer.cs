// Stand-in for XNA Framework 3.1: VertexBuffer (keeps the data it is given).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : GraphicsResource
    {
        internal BufferStore m_Store;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
            : base(graphicsDevice)
        {
            m_Store = new BufferStore(sizeInBytes);
            BufferUsage = usage;
        }

        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
            : this(graphicsDevice, Marshal.SizeOf(vertexType) * elementCount, usage)
        {
        }

        public int SizeInBytes { get { return m_Store.SizeInBytes; } }
        public BufferUsage BufferUsage { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            m_Store.Write(0, data, 0, data.Length, 0);
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            m_Store.Write(0, data, startIndex, elementCount, 0);
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            m_Store.Write(offsetInBytes, data, startIndex, elementCount, vertexStride);
        }

        public void GetData<T>(T[] data) where T : struct
        {
            m_Store.Read(0, data, 0, data.Length, 0);
        }

        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            m_Store.Read(0, data, startIndex, elementCount, 0);
        }

        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            m_Store.Read(offsetInBytes, data, startIndex, elementCount, vertexStride);
        }
    }
}
