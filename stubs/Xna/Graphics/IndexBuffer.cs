// Stand-in for XNA Framework 3.1: IndexBuffer (accepts the data; keeps none).
namespace Microsoft.Xna.Framework.Graphics
{
    public class IndexBuffer
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize)
        {
        }

        public void SetData<T>(T[] data) where T : struct
        {
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount) where T : struct
        {
        }
    }
}
