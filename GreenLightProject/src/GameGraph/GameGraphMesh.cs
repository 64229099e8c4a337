/*
 * Builds a runtime road graph and its triangle mesh from an editor node graph, then uploads and
 * draws that mesh. Generate first makes every link two-way, then creates a game node for each
 * node, then a game link with a curve and a length for each link, and finally adds each node's
 * mesh. Mesh data goes into parallel point, texture-coordinate and colour lists. Its indices go
 * into two buckets: junction quads and road strips. CreateBuffers copies the lists into GPU
 * buffers and must run after Generate. Draw renders either the whole mesh or one link's range of
 * road triangles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using NodeGraphNS;
using LorvoTec;

namespace GreenLightProject.GameGraph
{
    /// <summary>
    /// One range of the index buffer: StartIndex counts indices, not bytes, and PrimCount counts
    /// triangles.
    /// </summary>
    struct DrawBatch
    {
        public int StartIndex;
        public int PrimCount;
    }
    class GameGraphMesh
    {
        #region Member Data
        /// <summary>
        /// Scales how far the inner curve points are pushed out; SetupCurve multiplies it by 0.4.
        /// </summary>
        float                           m_CurveBias;
        NodeHelper                      m_NodeHelper;
        List<DrawBatch>                 m_Batches;
        /// <summary>
        /// m_Points, m_TexCoords and m_Colors are parallel lists, so the index AddPoint returns is
        /// valid in all three.
        /// </summary>
        List<Vector2>                   m_Points;
        List<Vector2>                   m_TexCoords;
        List<Color>                     m_Colors;
        /// <summary>
        /// Bucket 0 holds junction quads and bucket 1 holds road strips; CreateBuffers writes
        /// bucket 1 straight after bucket 0 and Draw relies on that layout.
        /// </summary>
        List<short>[]                   m_Indices;
        /// <summary>
        /// Index 0 is the junction texture and index 1 the straight road, matching the two index
        /// buckets so Draw can pick the texture by batch number.
        /// </summary>
        List<Texture2D>                 m_Textures;
        Texture2D                       m_TextureWhite;

        IndexBuffer                     m_IndexBuffer;
        VertexBuffer                    m_VertexBuffer;
        VertexDeclaration               m_VertexDeclaration;
        Effect                          m_ShaderEffect;
        EffectParameter                 m_ParamViewProj;
        EffectParameter                 m_ParamTexture;
        #endregion
        #region public
        //==================================================
        public GameGraphMesh()
        {
            m_CurveBias = 1.0f;
            m_NodeHelper = new NodeHelper();
            m_Points = new List<Vector2>();
            m_Indices = new List<short>[2];
            m_Indices[0] = new List<short>();
            m_Indices[1] = new List<short>();
            m_TexCoords = new List<Vector2>();
            m_Colors = new List<Color>();
            m_Batches = new List<DrawBatch>();
            m_Textures = new List<Texture2D>();
        }
        //==================================================
        public float CurveBias
        {
            // Only affects curves built after it is set, so set it before calling Generate.
            set
            {
                m_CurveBias = value;
            }
        }
        //==================================================
        // Add Point
        short AddPoint(Vector2 Point,
                        Vector2 UV,
                        Color col)
        {
            // The new point's index is the list count cast to short, so indices stay valid only
            // while fewer than 32768 points have been added.
            short curPoint = (short)m_Points.Count;
            m_Points.Add(Point);
            m_TexCoords.Add(UV);
            m_Colors.Add(col);
            return curPoint;
        }
        //==================================================
        // Add triangle
        void AddTriangle(int Bucket,
                            short i0,
                            short i1,
                            short i2)
        {
            // Stores the indices as i0, i2, i1, which reverses the winding order of the arguments.
            m_Indices[Bucket].Add(i0);
            m_Indices[Bucket].Add(i2);
            m_Indices[Bucket].Add(i1);
        }
        //==================================================
        // Add Quad
        void AddQuad(int Bucket,
                            short i0,
                            short i1,
                            short i2,
                            short i3)
        {
            // i0 and i1 form one edge, i2 and i3 the opposite edge, and the quad is split along
            // the i1–i2 diagonal.
            AddTriangle(Bucket, i0, i1, i2);
            AddTriangle(Bucket, i1, i3, i2);
        }

                
        void CalcPoints(Vector2 Centre, Vector2 At, out Vector2 PtRight, out Vector2 PtLeft)
        {
            float Radius = 0.05f;

            // Right2D gives the sideways direction of the tangent, and the points are offset 0.05
            // each way, so the road is 0.1 wide.
            Vector2 Right = MatrixHelp.Right2D(At);
            PtRight = Centre + Right * Radius;
            PtLeft = Centre - Right * Radius;
        }

        //==================================================
        public GameNodeGraph Generate(NodeGraph graph)
        {
            // Reverse links must exist before game nodes are built, because links are copied
            // one-to-one into game links below.
            DoubleUpLinks(graph);

            GameNodeGraph gamegraph = new GameNodeGraph(graph.Nodes().Count);

            int destination;
            GameNodeType gnodetype;
            GameNode gamenode;
            foreach (Node node in graph.Nodes())
            {
                destination = 0;
                gnodetype = GameNodeType.Normal;
                if (node.IsSpawn)
                {
                    destination = -1;
                    gnodetype = GameNodeType.Terminal;
                }
                // This check comes after the spawn check, so a node that is both spawn and
                // destination keeps its destination group, not -1.
                if (node.IsDestination)
                {
                    destination = node.DestinationGroup;
                    gnodetype = GameNodeType.Terminal;
                }
                
                gamenode = new GameNode(node, gnodetype, destination, node.IsSpawn);
                gamegraph.AddNode(gamenode);
                if (gnodetype == GameNodeType.Terminal)
                {
                    gamegraph.AddTerminalNode(gamenode);
                }
            }

            GameNode gamenodethis, gamenodelink;
            GameNodeLink gamelink;
            GameNodeEntrance gameentrance;
            int counter;
            foreach (Node node in graph.Nodes())
            {
                gamenodethis = gamegraph.FindByID(node.ID);
                counter = 0;
                // Each link goes into the slot given by its position in node.Links(), so slot
                // order follows the editor's link order.
                foreach (NodeLink nodelink in node.Links())
                {
                    gamenodelink = gamegraph.FindByID(nodelink.TargetID);
                    gamelink = new GameNodeLink();
                    gamelink.DestNode = gamenodelink;
                    gamelink.Active = true;
                    SetupCurve(gamelink.m_Curve, node, nodelink);
                    // The arc-length remap and the length are both sampled at 16 steps along the
                    // curve built just above.
                    gamelink.m_CurveRemap = new LorvoTec.CurveLenPWL(16);
                    gamelink.m_CurveRemap.SetCurve(gamelink.m_Curve);
                    gamelink.m_Length = gamelink.m_Curve.GetLength(0.0f, 1.0f, 16);

                    gamenodethis.SetLink(counter++, gamelink);

                    gameentrance = new GameNodeEntrance();
                    // Each link also gives its target an entrance that records the source node and
                    // the arrival direction at the target's end.
                    gameentrance.Direction = NodeHelper.Rotate(nodelink.HelpEnd, nodelink.Target.Rotation);
                    gameentrance.From = gamenodethis;
                    gamenodelink.SetEntrance(gameentrance);
                }
            }

            // Mesh generation runs only after this, once every link exists, because
            // GenerateMeshNode looks links up with GetLinkTo and reads DistCentre.
            gamegraph.Init();
            GameNode gnode;

            Vector2 gnodepos;
            foreach (Node node in graph.Nodes())
            {
                gnode = gamegraph.FindByID(node.ID);
                gnodepos = gnode.Position();
                // The green entrance is the direction from the origin to the node, normalised.
                gnodepos.Normalize();
                gnode.SetGreenEntrance(gnodepos);

                GenerateMeshNode(node, gamegraph);
            }

            return gamegraph;
        }

        private void SetupCurve(Curve2 curve, Node Source, NodeLink link)
        {
            float Offset = 0.05f;

            // Both helper directions are rotated into world space by their own node's rotation.
            Vector2 HelpStart = NodeHelper.Rotate(link.HelpStart, Source.Rotation);
            Vector2 HelpEnd = NodeHelper.Rotate(link.HelpEnd, link.Target.Rotation);

            // The road ends sit 0.05 out from each node centre, the same distance as the junction
            // quad's half-size.
            Vector2 RoadPtStart = Source.Position + HelpStart * Offset;
            Vector2 RoadPtEnd = link.Target.Position + HelpEnd * Offset;

            Vector2 Difference = RoadPtEnd - RoadPtStart;

            float CurveBias = m_CurveBias * 0.4f;
            // The push scales with how far the other end lies along each helper direction. With
            // bias 1, HelpStart (1,0) and Difference (2,0), StartFactor is 0.8, so P1 sits 0.8
            // ahead of the start. A negative dot product pulls the control point backwards.
            float StartFactor = Vector2.Dot(HelpStart, Difference) * CurveBias;
            float EndFactor = Vector2.Dot(HelpEnd, -Difference) * CurveBias;

            curve.m_P[0] = RoadPtStart;
            curve.m_P[1] = RoadPtStart + HelpStart * StartFactor;
            curve.m_P[2] = RoadPtEnd + HelpEnd * EndFactor;
            curve.m_P[3] = RoadPtEnd;
        }

        private static Color GetColour(float dist)
        {
            // Packs dist×500, truncated, into red (low byte), green and blue. For example, dist
            // 1.0 gives 500, which is red 244, green 1, blue 0, with alpha always 255.
            dist *= 500.0f;
            int dist_int = (int)(dist);
            int colr = dist_int % 256;
            int colg = (dist_int / 256) % 256;
            int colb = (dist_int / 65536) % 256;
            return new Color((byte)colr, (byte)colg, (byte)colb, 255);
        }
        private static Color GetColour(GameNode gnode)
        {
            return GetColour(gnode.DistCentre);
        }
	    private void DeriveDist(float Low, float High, float Length, out float mt, out float Mid, bool Flip)
	    {
		    // If the two ends' distances can meet along the link, the peak lies Smaller past the
		    // Low end. For example, Low 1, High 2 and Length 3 give Smaller 2, Mid 3 and mt 2/3.
		    // Flip measures mt from the other end. Otherwise the distance simply runs between the
		    // ends with mt 1, and the Length division is never reached when Length is 0.
		    if(Low + Length > High)
		    {
			    float Smaller = (High - Low + Length) * 0.5f;
			    mt = Smaller / Length;
			    Mid = Low + Smaller;
			    if(Flip)
			    {
				    mt = 1.0f - mt;
			    }
		    }
		    else
		    {
			    if(Flip)
			    {
				    Mid = Low;
			    }
			    else
			    {
				    Mid = High;
			    }
			    mt = 1.0f;
		    }
	    }


        //==================================================
        void GenerateMeshNode(Node node, GameNodeGraph ggraph)
        {
            float Radius = 0.05f;

            GameNode gnode = ggraph.FindByID(node.ID);
            short tln, trn, bln, brn;

            // Only nodes with more than one link get a junction quad; its corners are ±Radius
            // rotated by the node, with UVs at 0/1 and the node's distance colour.
            if (node.Links().Count > 1)
            {
                tln = AddPoint(node.Position + NodeHelper.Rotate(new Vector2(-Radius, -Radius), node.Rotation),
                                            new Vector2(0,0),
                                            GetColour(gnode));

                bln = AddPoint(node.Position + NodeHelper.Rotate(new Vector2(-Radius, Radius), node.Rotation),
                                            new Vector2(0,1),
                                            GetColour(gnode));

                trn = AddPoint(node.Position + NodeHelper.Rotate(new Vector2(Radius, -Radius), node.Rotation),
                                            new Vector2(1,0),
                                            GetColour(gnode));

                brn = AddPoint(node.Position + NodeHelper.Rotate(new Vector2(Radius, Radius), node.Rotation),
                                            new Vector2(1,1),
                                            GetColour(gnode));

                AddQuad(0, tln, trn, bln, brn);
            }
            Curve2 curve = new Curve2();

            GameNode gnode_comp;
            GameNodeLink gnode_link;

            int points;
            Vector4 coml, comr;
			float endThis, endOther;
			float ThisLength, DistCenter;
            short ilc, irc;
            short icc, occ;
            foreach (NodeLink link in node.Links())
            {
                if (!link.Generated)
                {
                    gnode_comp = ggraph.FindByID(link.Target.ID);
                    gnode_link = gnode.GetLinkTo(gnode_comp);
                    // The start is recorded before any triangles are added, so it is relative to
                    // bucket 1; Draw adds bucket 0's size back.
                    gnode_link.StartIndex = m_Indices[1].Count;

                    SetupCurve(curve, node, link);

                    // There are 32 segments per unit of curve length, and at least one.
                    points = MathsHelp.Max((int)(gnode_link.m_Length * 32.0f), 1);

                    // Ends default to opaque white; a spawn or destination end below gets alpha 0,
                    // and a destination end also gets its group colour.
                    coml = new Vector4(1.0f,1.0f,1.0f,1.0f);
                    comr = new Vector4(1.0f,1.0f,1.0f,1.0f);

					// DeriveDist is always called with the smaller distance first; Flip is set
					// when this node is the farther end, and equal distances take the flip branch.
					endThis = gnode.DistCentre;
					endOther = gnode_comp.DistCentre;
					if(endThis < endOther)
					{
						DeriveDist(endThis, endOther, gnode_link.m_Length, out ThisLength, out DistCenter, false);
					}
					else
					{
						DeriveDist(endOther, endThis, gnode_link.m_Length, out ThisLength, out DistCenter, true);
					}
					if(node.IsDestination || node.IsSpawn)
                    {
						if(node.IsDestination)
						{
							coml = GameProfile.GroupColor(node.DestinationGroup);
						}
						coml.W = 0.0f;
                    }
					if(link.Target.IsDestination || link.Target.IsSpawn)
                    {
						if(link.Target.IsDestination)
						{
							comr = GameProfile.GroupColor(link.Target.DestinationGroup);
						}
						comr.W = 0.0f;
                    }

                    ilc = 0;
                    irc = 1;
                    for (int i = 0; i < points + 1; i++)
                    {
                        // Samples are evenly spaced in curve parameter, but mt is the arc-length
                        // fraction, clamped to 1 so the later division by (1 - ThisLength) is
                        // never reached with ThisLength 1.
                        float mt_Incremental = ((float)(i)) / ((float)(points));
                        Vector2 CurvePt = curve.GetPoint(mt_Incremental);
                        Vector2 CurveTangent = curve.GetTangent(mt_Incremental);

                        float Distance = curve.GetLength(0.0f, mt_Incremental, 32);
                        float mt = Distance / gnode_link.m_Length;
                        if (mt > 1.0f)
                        {
                            mt = 1.0f;
                        }
                        
                        Vector2 PtLeft, PtRight;
                        CalcPoints(CurvePt, CurveTangent, out PtLeft, out PtRight);

                        // Only the alpha of this blend is used below; the RGB comes from the
                        // distance value.
                        Color c_lerp = new Color(coml * (1.0f - mt) + comr * mt);

						float distcurr = 0.0f;
						// The distance rises linearly from endThis to DistCenter over the first
						// ThisLength of the link, then runs linearly to endOther.
						if(mt <= ThisLength)
						{
							float hsmt = mt / ThisLength;
							distcurr = endThis * (1.0f - hsmt) + DistCenter * hsmt;
						}
						else
						{
							float hsmt = (mt - ThisLength) / (1.0f - ThisLength);
							distcurr = DistCenter * (1.0f - hsmt) + endOther * hsmt;
						}

						Color curr_col = GetColour(distcurr);
						curr_col.A = c_lerp.A;
                        // U advances by 1 per 0.1 of arc length, which equals the road width, so
                        // the texture repeats once per road-width of length; V is 0 on one side
                        // and 1 on the other.
                        icc = AddPoint(PtLeft, new Vector2(Distance/0.1f,0), curr_col);
                        occ = AddPoint(PtRight, new Vector2(Distance/0.1f,1), curr_col);

                        // The first sample only seeds the previous pair; each later sample closes
                        // a quad with it, giving points segments.
                        if (i > 0)
                        {
                            AddQuad(1, ilc, icc, irc, occ);
                        }

                        ilc = icc;
                        irc = occ;
                    }

                    // Three indices per triangle; for one segment that is 6 indices and 2
                    // triangles.
                    gnode_link.PrimCount = (m_Indices[1].Count - gnode_link.StartIndex) / 3;
                }
            }
        }

        //==================================================
        public void CreateBuffers(GraphicsDevice graphics, ContentManager Content)
        {
            m_ShaderEffect = ShaderManager.GetInstance().Shader("Shaders/SketchRoad");

            m_ParamViewProj = m_ShaderEffect.Parameters["ViewProj"];
            m_ParamTexture = m_ShaderEffect.Parameters["TextureMap"];

            m_Textures.Add(TextureManager.GetInstance().Texture("Textures\\road_junction"));
            m_Textures.Add(TextureManager.GetInstance().Texture("Textures\\road_straight"));
            m_TextureWhite = TextureManager.GetInstance().Texture("Textures\\panel_base");

            // 2D points map to the X–Z plane with Y fixed at 0.
            var vertexbuffer = new VertexPositionColorTexture[m_Points.Count];
            for (int counter = 0; counter < m_Points.Count; counter++)
            {
                vertexbuffer[counter].Color = m_Colors[counter];
                vertexbuffer[counter].TextureCoordinate = m_TexCoords[counter];
                vertexbuffer[counter].Position = new Vector3(m_Points[counter].X, 0.0f, m_Points[counter].Y);
            }

            short[] Indices0 = m_Indices[0].ToArray();
            short[] Indices1 = m_Indices[1].ToArray();

            int TotalIndices = m_Indices[0].Count + m_Indices[1].Count;

            // The size is in bytes, two per 16-bit index.
            m_IndexBuffer = new IndexBuffer(graphics, 2*TotalIndices, BufferUsage.None,
                    IndexElementSize.SixteenBits);
            m_IndexBuffer.SetData(0, Indices0, 0, m_Indices[0].Count);
            // The byte offset is two bytes per index already written, so bucket 1 starts right
            // after bucket 0.
            m_IndexBuffer.SetData(m_Indices[0].Count * 2, Indices1, 0, m_Indices[1].Count);
            DrawBatch Batch;
            Batch.StartIndex = 0;
            Batch.PrimCount = m_Indices[0].Count / 3;
            m_Batches.Add(Batch);
            // Batch offsets count indices, so bucket 1 starts at bucket 0's index count.
            Batch.StartIndex = m_Indices[0].Count;
            Batch.PrimCount = m_Indices[1].Count / 3;
            m_Batches.Add(Batch);

            m_VertexBuffer = new VertexBuffer(graphics,
                VertexPositionColorTexture.SizeInBytes * m_Points.Count, BufferUsage.None);

            m_VertexBuffer.SetData(vertexbuffer, 0, m_Points.Count);

            m_VertexDeclaration = new VertexDeclaration(graphics, VertexPositionColorTexture.VertexElements);

        }

        //==================================================
        public void Draw(GraphicsDevice graphics, Matrix ViewProjection, Vector4 color, int StartIndex, int PrimCount, float Progress, bool White)
        {
            graphics.Vertices[0].SetSource(m_VertexBuffer, 0,
                    VertexPositionColorTexture.SizeInBytes);

            graphics.Indices = m_IndexBuffer;
            graphics.VertexDeclaration = m_VertexDeclaration;

            m_ParamViewProj.SetValue(ViewProjection);

            // A non-zero PrimCount means one link's range in bucket 1; zero means the whole mesh.
            bool RoadConnector = PrimCount == 0 ? false : true;

            // Set the shader parameters
            m_ShaderEffect.CurrentTechnique = m_ShaderEffect.Techniques[0];
            m_ShaderEffect.Parameters["ColorTint"].SetValue(color);
            // Epsilon is 2^-24. For example, Progress 0.5 becomes (2 − 0.5)·256·ε = 384ε, and
            // Progress 0 becomes −128ε, while MaxAdvance stays at 128ε.
            const float Epsilon = 1.0f / 16777216.0f;
            const float AdvanceDifference = 128.0f * Epsilon;
            const float AdvanceFactor = 4.0f;

            float MaxAdvance = AdvanceDifference;
            Progress = (Progress * AdvanceFactor - 0.5f) * 256 * Epsilon;

            m_ShaderEffect.Parameters["AdvanceRange"].SetValue(new Vector4(Progress, MaxAdvance, 0.0f, 1.0f));

            m_ShaderEffect.Begin();
                
            // Now set the parameters up
            if (RoadConnector == true)
            {
                // The texture is set before the pass begins, so it is applied to this draw; White
                // swaps in the plain panel texture.
                if (White)
                    m_ParamTexture.SetValue(m_TextureWhite);
                else
                    m_ParamTexture.SetValue(m_Textures[1]);

                EffectPass pass = m_ShaderEffect.CurrentTechnique.Passes[0];
                pass.Begin();

                // The link's StartIndex is relative to bucket 1, so bucket 0's index count is
                // added to reach its place in the buffer.
                graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0,
                        m_Points.Count, StartIndex + m_Indices[0].Count, PrimCount);
                pass.End();
            }
            else
            {
                // Batch 0 draws the junction quads with texture 0, and batch 1 draws all road
                // strips with texture 1.
                for (int counter = 0; counter < m_Batches.Count; counter++)
                {
                    if (White)
                        m_ParamTexture.SetValue(m_TextureWhite);
                    else
                        m_ParamTexture.SetValue(m_Textures[counter]);

                    EffectPass pass = m_ShaderEffect.CurrentTechnique.Passes[0];
                    pass.Begin();

                    graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0,
                            m_Points.Count, m_Batches[counter].StartIndex, m_Batches[counter].PrimCount);
                    pass.End();
                }
            }
            m_ShaderEffect.End();
        }
        #endregion
        #region private
        // Add links with
        // A -> B ; B -> A
        // This makes the data easier to use
        void DoubleUpLinks(NodeGraph graph)
        {
            foreach (Node node in graph.Nodes())
            {
                foreach (NodeLink link in node.Links())
                {
                    // A reverse link is added only when the target has none back, so repeat runs
                    // and links that already go both ways add nothing.
                    if (link.Target.LinkedToTarget(node) == false)
                    {
                        NodeLink other = link.Invert(node);
                        link.Target.AddLink(other);
                    }
                }
            }
        }
        #endregion
    }
}
