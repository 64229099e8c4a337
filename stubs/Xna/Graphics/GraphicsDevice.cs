// Stand-in for XNA Framework 3.1: GraphicsDevice (plain: keeps the states and targets set, draws nothing).
namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        int m_BackBufferWidth;
        int m_BackBufferHeight;

        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            m_BackBufferWidth = backBufferWidth;
            m_BackBufferHeight = backBufferHeight;
            RenderState = new RenderState();
            Vertices = new VertexStreamCollection();
            SetFullViewport(backBufferWidth, backBufferHeight);
        }

        public RenderState RenderState { get; private set; }
        public VertexStreamCollection Vertices { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }
        public Viewport Viewport { get; set; }

        //! Setting target 0 makes the viewport cover it; null goes back to the back buffer.
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            // Indices other than 0 are ignored here, unlike XNA, which binds them as further
            // render targets.
            if (renderTargetIndex == 0)
            {
                if (renderTarget != null)
                {
                    SetFullViewport(renderTarget.Width, renderTarget.Height);
                }
                else
                {
                    SetFullViewport(m_BackBufferWidth, m_BackBufferHeight);
                }
            }
        }

        /// <summary>
        /// Clears nothing here, unlike XNA, which fills the render target with this colour.
        /// </summary>
        public void Clear(Color color)
        {
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
        }

        void SetFullViewport(int width, int height)
        {
            Viewport vp = new Viewport();
            vp.X = 0;
            vp.Y = 0;
            vp.Width = width;
            vp.Height = height;
            Viewport = vp;
        }
    }
}
