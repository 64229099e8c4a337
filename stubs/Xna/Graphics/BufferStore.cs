// Stand-in for XNA Framework 3.1: byte storage shared by the vertex and index buffers (not an XNA type).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    //! Keeps a buffer's bytes so that GetData returns what SetData wrote.
    internal sealed class BufferStore
    {
        byte[] m_Bytes;

        public BufferStore(int sizeInBytes)
        {
            m_Bytes = new byte[sizeInBytes];
        }

        public int SizeInBytes { get { return m_Bytes.Length; } }

        //! copies elementCount items from data[startIndex] to offsetInBytes, one every stride bytes (0: packed)
        public void Write<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int stride) where T : struct
        {
            int size = Unsafe.SizeOf<T>();
            if (stride == 0)
            {
                stride = size;
            }
            int copy = Math.Min(size, stride);
            ReadOnlySpan<byte> source = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(data, startIndex, elementCount));
            for (int i = 0; i < elementCount; i++)
            {
                source.Slice(i * size, copy).CopyTo(new Span<byte>(m_Bytes, offsetInBytes + i * stride, copy));
            }
        }

        public void Read<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int stride) where T : struct
        {
            int size = Unsafe.SizeOf<T>();
            if (stride == 0)
            {
                stride = size;
            }
            int copy = Math.Min(size, stride);
            Span<byte> target = MemoryMarshal.AsBytes(new Span<T>(data, startIndex, elementCount));
            for (int i = 0; i < elementCount; i++)
            {
                new ReadOnlySpan<byte>(m_Bytes, offsetInBytes + i * stride, copy).CopyTo(target.Slice(i * size, copy));
            }
        }
    }
}
