using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LorvoTec
{
    //! real impl of debug for xna
    public class Debug : TextConsole
    {
        //! max lines
        const int MaxLines = 1024;

        //! max verts
        const int MaxVerts = 2048;

        //! singleton instance
        static Debug DebugInst;

        //! return the singleton instance
        static public Debug GetInstance()
        {
            // Lazily created on first call, so every caller shares one set of vertex lists.
            if (DebugInst == null)
            {

                DebugInst = new Debug();
            }
            return DebugInst;
        }

        //! vb for 3d
        DynamicVertexBuffer m_VertexBuffer;

        //! vb for 2d
        DynamicVertexBuffer m_VertexBuffer2D;

        //! vertex declaration obj
        VertexDeclaration m_VertexDecl;

        //! vertex list for 3d
        VertexPositionColor[] m_LineVertices;

        //! vetex list for 2d
        VertexPositionColor[] m_LineVertices2D;

        //! insertion point within the vb for 3d
        int m_LastVert;

        //! insertion point within the vb for 2d
        int m_LastVert2D;

        //! num verts for 3d
        int m_VertCount;
        
        //! num verts for 2d
        int m_VertCount2D;

        //! effect for 3d points
        Effect m_Effect;

        // effect for 2d points
        Effect m_Effect2D;

        //! internal uniform
        public EffectParameter m_ShaderViewProj;

        //! flag whether we have been initialised
        bool m_Initialised = false;

        //! Return whether we have been initilised
        public bool IsInitialised()
        {
            return m_Initialised;
        }

        //! initialise the device, shaders, buffers
        public void Init(GraphicsDevice device, ContentManager content)
        {
            // Set before any loads, so a throwing Content.Load still leaves the flag true.
            m_Initialised = true;
            m_VertexDecl = new VertexDeclaration(device, VertexPositionColor.VertexElements);
            // Room for MaxLines * 2 vertices, which equals MaxVerts (2048), so one frame's full 3D
            // or 2D list always fits.
            int VBSize = VertexPositionColor.SizeInBytes * MaxLines * 2;
            m_VertexBuffer = new DynamicVertexBuffer(device, VBSize, BufferUsage.WriteOnly);
            m_VertexBuffer2D = new DynamicVertexBuffer(device, VBSize, BufferUsage.WriteOnly);
            // The 2D effect takes no ViewProj, because AddLine2D already stores positions in
            // normalised screen space.
            m_Effect2D = content.Load<Effect>("UntexturedRaw2D");
            m_Effect = content.Load<Effect>("UntexturedRaw");
            m_ShaderViewProj = m_Effect.Parameters["ViewProj"];
            m_Effect.Parameters["ColorTint"].SetValue(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
        }

        //! add a 3d line
        public void AddLine(Vector3 From, Vector3 To, Color col)
        {
            // Vertices always go in pairs and MaxVerts is even, so when this check passes both
            // writes stay in range.
            if (m_VertCount >= MaxVerts) return;
            m_LineVertices[m_VertCount].Position = From;
            m_LineVertices[m_VertCount].Color = col;
            m_VertCount++;
            m_LineVertices[m_VertCount].Position = To;
            m_LineVertices[m_VertCount].Color = col;
            m_VertCount++;
        }

        //! add a 2d line
        public void AddLine2D(Vector2 From, Vector2 To, Color col)
        {
            // Same pair rule as AddLine: the count stays even, so the second write cannot pass the
            // end of the list.
            if (m_VertCount2D >= MaxVerts) return;
            // Pixel coordinates on a 1280x720 screen become 0..1, e.g. (640, 360) becomes (0.5,
            // 0.5).
            m_LineVertices2D[m_VertCount2D].Position = new Vector3(From.X / 1280.0f, From.Y / 720.0f, 0.0f);
            m_LineVertices2D[m_VertCount2D].Color = col;
            m_VertCount2D++;
            m_LineVertices2D[m_VertCount2D].Position = new Vector3(To.X / 1280.0f, To.Y / 720.0f, 0.0f);
            m_LineVertices2D[m_VertCount2D].Color = col;
            m_VertCount2D++;
        }

        //! submit and draw the 3d prims
        public void DrawPrims(GraphicsDevice device, Matrix ViewProjection)
        {
            int VBVertSize = VertexPositionColor.SizeInBytes;

            // An empty list draws nothing, and the ring position does not move.
            if (m_VertCount != 0)
            {
                // The vertex buffer is used as a ring. When this frame's vertices will not fit
                // after the last batch, writing starts again at 0.
                if (m_LastVert + m_VertCount > MaxVerts)
                    m_LastVert = 0;

                // NoOverwrite promises the region still in use by the GPU is not touched. That
                // holds only because each batch goes after the previous one until the ring wraps;
                // a batch at 0 discards the buffer instead.
                m_VertexBuffer.SetData(m_LastVert * VBVertSize, m_LineVertices, 0, m_VertCount, VBVertSize, m_LastVert == 0 ? SetDataOptions.Discard : SetDataOptions.NoOverwrite);

                device.Vertices[0].SetSource(m_VertexBuffer, 0, VertexPositionColor.SizeInBytes);
                device.VertexDeclaration = m_VertexDecl;

                m_ShaderViewProj.SetValue(ViewProjection);
                m_Effect.CurrentTechnique = m_Effect.Techniques[0];
                m_Effect.Begin();
                EffectPass pass = m_Effect.CurrentTechnique.Passes[0];
                {
                    pass.Begin();
                    // LineList uses two vertices per line, so the count is halved.
                    device.DrawPrimitives(PrimitiveType.LineList, m_LastVert, m_VertCount / 2);
                    pass.End();
                }
                m_Effect.End();
                // The next batch starts after this one, so the driver keeps ownership of the
                // region just drawn.
                m_LastVert += m_VertCount;
            }
        }

        //! submit and draw the 2d prims
        public void Draw2D(GraphicsDevice device)
        {
            int VBVertSize = VertexPositionColor.SizeInBytes;

            if (m_VertCount2D != 0)
            {
                // Same ring wrap as DrawPrims, using the separate 2D buffer and its own insertion
                // point.
                if (m_LastVert2D + m_VertCount2D > MaxVerts)
                    m_LastVert2D = 0;

                m_VertexBuffer2D.SetData(m_LastVert2D * VBVertSize, m_LineVertices2D, 0, m_VertCount2D, VBVertSize, m_LastVert2D == 0 ? SetDataOptions.Discard : SetDataOptions.NoOverwrite);

                device.Vertices[0].SetSource(m_VertexBuffer2D, 0, VertexPositionColor.SizeInBytes);

                device.VertexDeclaration = m_VertexDecl;


                m_Effect2D.CurrentTechnique = m_Effect2D.Techniques[0];
                m_Effect2D.Begin();
                EffectPass pass = m_Effect2D.CurrentTechnique.Passes[0];
                {
                    pass.Begin();
                    // Lines are drawn with the 2D effect's first technique and first pass only.
                    device.DrawPrimitives(PrimitiveType.LineList, m_LastVert2D, m_VertCount2D / 2);
                    pass.End();
                }
                m_Effect2D.End();
                m_LastVert2D += m_VertCount2D;
            }
        }

        //! reset lists
        public void Reset()
        {
            // Only the per-frame counts are cleared. The ring positions carry over, so the next
            // frame's data lands after the previous frame's.
            m_VertCount = 0;
            m_VertCount2D = 0;
        }

        //! ctor
        public Debug()
        {
            m_LineVertices = new VertexPositionColor[MaxVerts];
            m_LineVertices2D = new VertexPositionColor[MaxVerts];
            m_LastVert = 0;
            m_VertCount = 0;
            m_Initialised = false;
            // A new instance starts inactive. Init must run before the draw calls, because the
            // buffers and effects are created there.
            Active = false;
        }
    }

}
