/*
 * Queues coloured 3D line segments in an array, then uploads them and draws them as a line list
 * through a dynamic vertex buffer used as a ring. Init must run first and needs ShaderManager to
 * supply the "UntexturedRaw" effect. Each frame, AddLine queues segments, DrawPrims draws them
 * with the given view-projection, and Reset empties the queue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //just draws some lines
    /// <summary>
    /// A separate line batcher. It uses a shader from ShaderManager instead of loading one
    /// through a ContentManager.
    /// </summary>
    public class HistogramGraphDraw
    {
        const int MaxLines = 4096;
        /// <summary>
        /// Each line takes two vertices, and the vertex buffer is sized for the same vertex count.
        /// </summary>
        const int MaxVerts = MaxLines * 2;

        DynamicVertexBuffer m_VertexBuffer;
        VertexDeclaration m_VertexDecl;
        VertexPositionColor[] m_LineVertices;
        Effect m_Effect;

        public EffectParameter m_ShaderViewProj;
        /// <summary>
        /// Vertex index where the next batch is written in the buffer; Reset keeps it, so batches
        /// follow one another.
        /// </summary>
        int m_LastVert;
        /// <summary>
        /// Count of queued vertices; it is always even because AddLine writes them in pairs.
        /// </summary>
        int m_VertCount;

        public HistogramGraphDraw()
        {
            m_LineVertices = new VertexPositionColor[MaxVerts];
            m_LastVert = 0;
            m_VertCount = 0;
        }

        public void Init(GraphicsDevice device)
        {
            m_VertexDecl = new VertexDeclaration(device, VertexPositionColor.VertexElements);
            int VBSize = VertexPositionColor.SizeInBytes * MaxLines * 2;
            m_VertexBuffer = new DynamicVertexBuffer(device, VBSize, BufferUsage.WriteOnly);
            m_Effect = ShaderManager.GetInstance().Shader("UntexturedRaw");
            m_ShaderViewProj = m_Effect.Parameters["ViewProj"];
            m_Effect.Parameters["ColorTint"].SetValue(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
        }

        public void AddLine(Vector3 From, Vector3 To, Color col)
        {
            m_LineVertices[m_VertCount].Position = From;
            m_LineVertices[m_VertCount].Color = col;
            m_VertCount++;
            m_LineVertices[m_VertCount].Position = To;
            m_LineVertices[m_VertCount].Color = col;
            m_VertCount++;
        }

        public void DrawPrims(GraphicsDevice device, Matrix ViewProjection)
        {
            if (m_VertCount == 0) return;

            // Goes back to the start when the batch would run past the end: at 8000 with 300
            // queued, 8300 > 8192, so the batch is written at 0.
            if (m_LastVert + m_VertCount > MaxVerts)
                m_LastVert = 0;

            int VBVertSize = VertexPositionColor.SizeInBytes;

            // NoOverwrite relies on each batch going after the region still being drawn; a batch at
            // the start of the buffer discards it instead.
            m_VertexBuffer.SetData(m_LastVert * VBVertSize, m_LineVertices, 0, m_VertCount, VBVertSize, m_LastVert == 0 ? SetDataOptions.Discard : SetDataOptions.NoOverwrite);

            device.Vertices[0].SetSource(m_VertexBuffer, 0, VertexPositionColor.SizeInBytes);

            device.VertexDeclaration = m_VertexDecl;


            m_ShaderViewProj.SetValue(ViewProjection);
            m_Effect.CurrentTechnique = m_Effect.Techniques[0];
            m_Effect.Begin();
            EffectPass pass = m_Effect.CurrentTechnique.Passes[0];
            {
                pass.Begin();
                device.DrawPrimitives(PrimitiveType.LineList, m_LastVert, m_VertCount / 2);
                pass.End();
            }
            m_Effect.End();
            // DrawPrims does not clear the queue, so without Reset the same lines are drawn again
            // and new ones pile onto them.
            m_LastVert += m_VertCount;

        }
        /// <summary>
        /// Drops the queued lines only; the buffer position is kept.
        /// </summary>
        public void Reset()
        {
            m_VertCount = 0;
        }
    }


}
