// Stand-in for XNA Framework 3.1: GraphicsDevice (plain: keeps the states and targets set, draws nothing).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice : IDisposable
    {
        RenderTarget[] m_RenderTargets = new RenderTarget[4];
        Viewport m_Viewport;

        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            PresentationParameters = new PresentationParameters();
            RenderState = new RenderState();
            Vertices = new VertexStreamCollection();
            Reset(backBufferWidth, backBufferHeight);
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public RenderState RenderState { get; private set; }
        public VertexStreamCollection Vertices { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }
        public Rectangle ScissorRectangle { get; set; }
        public bool IsDisposed { get; private set; }

        public Viewport Viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        //! sets the back buffer size; the viewport covers it again
        internal void Reset(int backBufferWidth, int backBufferHeight)
        {
            PresentationParameters.BackBufferWidth = backBufferWidth;
            PresentationParameters.BackBufferHeight = backBufferHeight;
            DepthStencilBuffer = new DepthStencilBuffer(this, backBufferWidth, backBufferHeight, DepthFormat.Depth24);
            SetFullViewport(backBufferWidth, backBufferHeight);
        }

        //! Setting a target makes the viewport cover it; null goes back to the back buffer.
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            m_RenderTargets[renderTargetIndex] = renderTarget;
            if (renderTargetIndex == 0)
            {
                if (renderTarget != null)
                {
                    SetFullViewport(renderTarget.Width, renderTarget.Height);
                }
                else
                {
                    SetFullViewport(PresentationParameters.BackBufferWidth, PresentationParameters.BackBufferHeight);
                }
            }
        }

        public RenderTarget GetRenderTarget(int renderTargetIndex)
        {
            return m_RenderTargets[renderTargetIndex];
        }

        public void Clear(Color color)
        {
        }

        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }

        public void Clear(ClearOptions options, Vector4 color, float depth, int stencil)
        {
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, int[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
        }

        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
        }

        public void Present()
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        void SetFullViewport(int width, int height)
        {
            Viewport vp = new Viewport();
            vp.X = 0;
            vp.Y = 0;
            vp.Width = width;
            vp.Height = height;
            vp.MinDepth = 0.0f;
            vp.MaxDepth = 1.0f;
            m_Viewport = vp;
        }
    }
}
