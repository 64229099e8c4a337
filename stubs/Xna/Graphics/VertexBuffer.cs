// Stand-in for XNA Framework 3.1: VertexBuffer (accepts the data; keeps none).
namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
        }
    }
}
