// Stand-in for XNA Framework 3.1: VertexDeclaration.
namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexDeclaration : GraphicsResource
    {
        VertexElement[] m_Elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
            : base(graphicsDevice)
        {
            m_Elements = (VertexElement[])elements.Clone();
        }

        public VertexElement[] GetVertexElements()
        {
            return (VertexElement[])m_Elements.Clone();
        }

        //! stride of one stream: the end of its furthest element
        public int GetVertexStrideSize(int stream)
        {
            int stride = 0;
            foreach (VertexElement e in m_Elements)
            {
                if (e.Stream == stream)
                {
                    int end = e.Offset + FormatSize(e.VertexElementFormat);
                    if (end > stride)
                    {
                        stride = end;
                    }
                }
            }
            return stride;
        }

        static int FormatSize(VertexElementFormat format)
        {
            switch (format)
            {
                case VertexElementFormat.Vector2: return 8;
                case VertexElementFormat.Vector3: return 12;
                case VertexElementFormat.Vector4: return 16;
                case VertexElementFormat.Short4: return 8;
                default: return 4;
            }
        }
    }
}
