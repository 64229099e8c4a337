// Stand-in for XNA Framework 3.1: IndexBuffer (keeps the data it is given).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class IndexBuffer : GraphicsResource
    {
        BufferStore m_Store;

        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize)
            : base(graphicsDevice)
        {
            m_Store = new BufferStore(sizeInBytes);
            BufferUsage = usage;
            IndexElementSize = elementSize;
        }

        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
            : this(graphicsDevice, Marshal.SizeOf(indexType) * elementCount, usage,
                   Marshal.SizeOf(indexType) == 2 ? IndexElementSize.SixteenBits : IndexElementSize.ThirtyTwoBits)
        {
        }

        public int SizeInBytes { get { return m_Store.SizeInBytes; } }
        public BufferUsage BufferUsage { get; private set; }
        public IndexElementSize IndexElementSize { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            m_Store.Write(0, data, 0, data.Length, 0);
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            m_Store.Write(0, data, startIndex, elementCount, 0);
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount) where T : struct
        {
            m_Store.Write(offsetInBytes, data, startIndex, elementCount, 0);
        }

        public void GetData<T>(T[] data) where T : struct
        {
            m_Store.Read(0, data, 0, data.Length, 0);
        }

        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            m_Store.Read(0, data, startIndex, elementCount, 0);
        }

        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount) where T : struct
        {
            m_Store.Read(offsetInBytes, data, startIndex, elementCount, 0);
        }
    }
}
