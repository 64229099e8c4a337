/*
 * Batches textured, coloured quads into per-texture buckets and draws them with one shared quad
 * index pattern. InitBuckets creates the buckets in a fixed order, and Initialise sizes the shared
 * buffers from their capacities, so Initialise must run before anything else. Each frame, callers
 * queue quads through AddEntity or AddBucketQuad. Then either DrawImmediate draws one bucket
 * straight from its own vertex array, or Draw commits every bucket into the dynamic vertex buffer
 * and issues one indexed draw per non-empty bucket. Reset must be called each frame so the commit
 * runs again.
 */
using System;
using System.Collections.Generic;
using LorvoTec;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GreenLightProject.GameGraph
{
    /// <summary>
    /// Owns every draw bucket plus the vertex and index buffers shared by all of them.
    /// </summary>
    class EntityDraw
    {
        //Vertex Buffer MU
        int m_VertexCountMax;
        int m_IndexCountMax;
        DynamicVertexBuffer m_VertexBuffer;     //dodgy buffer for dynamic stuff
        VertexDeclaration m_VertexDecl;
        //
        //directio pure
        short[] m_Indices;
        IndexBuffer m_IndexBuffer;
        //
        int m_EntityBucketStartIndex;
        /// <summary>
        /// Set by CommitBuckets and cleared only by Reset, so Draw uploads vertices at most once
        /// between Reset calls.
        /// </summary>
        bool m_CommitDone;
        //

        public void Reset() { m_CommitDone = false; }



        /// <summary>
        /// Vertex slot where the next commit writes, carried across frames so a new frame can
        /// append behind data the device may still be reading.
        /// </summary>
        int m_LastVertexInBufer;

        Vector4 m_ColorTint;
        //
        List<EntityDrawBucket> m_Buckets;
        /// <summary>
        /// World height given to every generated vertex; the 2D positions map onto the X and Z
        /// axes.
        /// </summary>
        public float TheY;

        public EntityDraw()
        {
            TheY = 0.0f;
            m_CommitDone = false;
            m_Buckets = new List<EntityDrawBucket>(8);
            m_ColorTint = new Vector4(1, 1, 1, 1);
        }

        /// <summary>
        /// Bucket order matters: the first five buckets come before m_EntityBucketStartIndex, and
        /// the order of the later ones fixes which integer Type picks which bucket. The first
        /// argument of each bucket is its quad capacity.
        /// </summary>
        void InitBuckets(GraphicsDevice device, ContentManager content)
        {
            //ideally, we pass in the right content manager
            Effect TLShader = ShaderManager.GetInstance().Shader("TexturedRaw");
            Effect BackShader = ShaderManager.GetInstance().Shader("Shaders\\GrayTextured");

            EntityDrawBucket newBucket;

            newBucket = new EntityDrawBucket(64, EntityDrawType.TrafficLight);
                newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\traffic_lights"));
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(64, EntityDrawType.TLSelectionGen);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\SelectionGen"));
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(512, EntityDrawType.RedRing);
                newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\ring"));
            m_Buckets.Add(newBucket);

            

            newBucket = new EntityDrawBucket(8, EntityDrawType.Destination);
                newBucket.SetupShader(BackShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\destination_swatch"));
                // Mirrors the texture horizontally when the profile reports left-hand drive.
                newBucket.FlipX(GameProfile.LeftHandDrive());
            m_Buckets.Add(newBucket);
            //check this first, as the texture itself is shared
            string tName = "Textures\\glp_main_backdrop";
            // The backdrop texture depends on achievement state at the moment the buckets are
            // built; it is not re-checked later.
            if (Achievements.GetInstance().AreAllActive())
            {
                tName = "Textures\\glp_main_backdrop_expert";
            }

            newBucket = new EntityDrawBucket(8, EntityDrawType.BackDrop);
                newBucket.SetupShader(BackShader.Clone(device), TextureManager.GetInstance().Texture(tName));
            m_Buckets.Add(newBucket);

            //everything up to this point is drawn on layer 0...
            m_EntityBucketStartIndex = m_Buckets.Count;

            // Entity Type 0 lands here, because m_EntityBucketStartIndex equals the five buckets
            // added above.
            newBucket = new EntityDrawBucket(1024, EntityDrawType.EntityType0);
                newBucket.SetupShader(BackShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\cars"));
                // Splits the car texture into a 4x4 tile grid, so the Frame passed to AddEntity
                // picks one tile.
                newBucket.Setup4x4Atlas(GameProfile.LeftHandDrive());
            m_Buckets.Add(newBucket);


            newBucket = new EntityDrawBucket(32, EntityDrawType.EntityType1);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\ambulance"));
            newBucket.SetupAtlas(1, 4, GameProfile.LeftHandDrive());
            // Colour is forced to white in AddEntity for this bucket, so the texture keeps its own
            // colours and only alpha is applied.
            newBucket.AcceptColour = false;
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(32, EntityDrawType.QueueSign);
                newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\sign_queue"));
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(64, EntityDrawType.NoEntry);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\NoEntry"));
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(256, EntityDrawType.SpawnTag);
                newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\blip"));
                newBucket.FlipX(GameProfile.LeftHandDrive());
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(8, EntityDrawType.Hospital);
                newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\hospital"));
            m_Buckets.Add(newBucket);

            //
            newBucket = new EntityDrawBucket(32, EntityDrawType.TLSelection0);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\Selection1"));
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(32, EntityDrawType.TLSelection1);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\Selection2"));
            m_Buckets.Add(newBucket);


            newBucket = new EntityDrawBucket(32, EntityDrawType.TLSelection2);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\Selection3"));
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(32, EntityDrawType.TLSelection3);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\Selection4"));
            m_Buckets.Add(newBucket);


            newBucket = new EntityDrawBucket(32, EntityDrawType.CtrlSlot0);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\CtrlSlot1"));
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(32, EntityDrawType.CtrlSlot1);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\CtrlSlot2"));
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(32, EntityDrawType.CtrlSlot2);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\CtrlSlot3"));
            m_Buckets.Add(newBucket);

            newBucket = new EntityDrawBucket(32, EntityDrawType.CtrlSlot3);
            newBucket.SetupShader(TLShader.Clone(device), TextureManager.GetInstance().Texture("Textures\\CtrlSlot4"));
            m_Buckets.Add(newBucket);
            //


        }


        //Init - setup the vertex buffer, and assigns something to the vertex array pointer

        public void Initialise(GraphicsDevice device, ContentManager content)
        {
            InitBuckets(device, content);
            int maxQuads = 0;
            // With the buckets above the capacities add up to 2328 quads, which gives 9312
            // vertices and 13968 indices. The largest vertex index, 9311, still fits in the 16-bit
            // indices.
            foreach (EntityDrawBucket b in m_Buckets) { maxQuads += b.BucketSize; }

            m_VertexCountMax = maxQuads * 4;
            m_IndexCountMax = maxQuads * 6;
            m_Indices = new short[m_IndexCountMax];
            
            m_VertexDecl = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);

            int VertBuffSize = VertexPositionColorTexture.SizeInBytes * m_VertexCountMax;
            m_VertexBuffer = new DynamicVertexBuffer(device, VertBuffSize, BufferUsage.WriteOnly);

            // The size is given in bytes, two per 16-bit index.
            m_IndexBuffer = new IndexBuffer(device,
                                        2 * m_IndexCountMax,
                                        BufferUsage.None,
                                        IndexElementSize.SixteenBits);

            // Every quad uses vertices vid to vid+3 and gets two triangles, (0,1,2) and (1,3,2).
            // This matches the e1..e4 corner order built in AddBucketQuad. For the third quad, vid
            // is 8, giving 8,9,10 and 9,11,10.
            int vid = 0;
            for (int i = 0; i < m_IndexCountMax; i += 6)
            {
                m_Indices[i] = (short)(vid);        //star/0
                m_Indices[i + 1] = (short)(vid + 1);    //right/1
                m_Indices[i + 2] = (short)(vid + 2);    //up
                m_Indices[i + 3] = (short)(vid + 1);    //right/1
                m_Indices[i + 4] = (short)(vid + 3);    //up-right
                m_Indices[i + 5] = (short)(vid + 2);    //up
                vid += 4;
            }

            // The pattern never changes, so it is uploaded only once.
            m_IndexBuffer.SetData(m_Indices);
        }

        //quick and dirty general entity bucket mapping function
        //  Position is world position
        //  Direction is the looking direction of the entity
        //  sz is size (must be square at the mo)

        //frame-by-frame, we call this. this should allocate out of our current buffer

        public void AddEntity(int Type, int Group, Vector2 Position, Vector2 Direction, float sz, float Alpha, float Angry, int Frame)
        {
            // Blends the group colour toward opaque red by Angry. For example, Angry 0.25 gives
            // 75% group colour plus 25% red. Values outside 0..1 are not clamped here.
            Vector4 Cl = GameProfile.GroupColor(Group) * (1.0f-Angry) + Angry * new Vector4(1,0,0,1);
            Color col = new Microsoft.Xna.Framework.Graphics.Color(Cl);
            // Alpha 0.5 becomes 127 after truncation; this replaces whatever alpha the blend
            // produced.
            col.A = (byte)(255.0f * Alpha);
            // There is no bounds check, so a Type past the last bucket throws.
            EntityDrawBucket bucket = m_Buckets[m_EntityBucketStartIndex + Type];
            // Only the RGB channels are whitened, so the alpha set above still fades the quad.
            if (!bucket.AcceptColour)
            {
                //White-out
                col.B = col.G = col.R = 255;
            }
                
            AddBucketQuad(Position, Direction, sz, bucket, col, Frame);
        }


        public void AddEntity(int Type, int Subtype, Vector2 Position, Vector2 Direction, float sz, Color col)
        {
            EntityDrawBucket bucket = m_Buckets[m_EntityBucketStartIndex + Type];
            // Subtype is used as the atlas tile index.
            AddBucketQuad(Position, Direction, sz, bucket, col, Subtype);
        }

        public void AddBucketQuad(Vector2 Position, Vector2 Direction, float sz, EntityDrawType Type, Color col)
        {
            // The quad is added to every bucket whose type matches, always with tile 0. If no
            // bucket matches, nothing is drawn.
            foreach (EntityDrawBucket b in m_Buckets)
            {
                if (b.Type == Type)
                {
                    AddBucketQuad(Position, Direction, sz, b, col, 0);
                }
            }
        }

        void AddBucketQuad(Vector2 Position, Vector2 Direction, float sz, EntityDrawBucket bucket,  Color col, int TileIndex)
        {
            // Right is the side axis taken from Direction, so the quad turns with the entity.
            Vector2 Right = MatrixHelp.Right2D(Direction);

            // Each corner is the centre plus or minus sz along Direction and along Right, so sz
            // acts as a half-extent. e1 and e2 are the front corners and e3 and e4 are the back
            // corners.
            Vector2 e1 = (Position + (Direction * sz) - (Right * sz));
            Vector2 e2 = (Position + (Direction * sz) + (Right * sz));
            Vector2 e3 = (Position - (Direction * sz) - (Right * sz));
            Vector2 e4 = (Position - (Direction * sz) + (Right * sz));
            //get tile
            Vector2 MinUV = bucket.AtlasTileMap[TileIndex];
            Vector2 MaxUV = MinUV + bucket.AtlasTileSize;

            // Each corner takes the matching UV corner. e1 gets the minimum, e4 the maximum, and
            // e2 and e3 the mixed corners, so the texture's top edge lies along the front of the
            // entity.
            VertexPositionColorTexture v1 = new VertexPositionColorTexture(new Vector3(e1.X, TheY, e1.Y), col, MinUV); 
            VertexPositionColorTexture v2 = new VertexPositionColorTexture(new Vector3(e2.X, TheY, e2.Y), col, new Vector2(MaxUV.X, MinUV.Y));
            VertexPositionColorTexture v3 = new VertexPositionColorTexture(new Vector3(e3.X, TheY, e3.Y), col, new Vector2(MinUV.X, MaxUV.Y)); 
            VertexPositionColorTexture v4 = new VertexPositionColorTexture(new Vector3(e4.X, TheY, e4.Y), col, MaxUV);
            bucket.AddQuad(v1, v2, v3, v4);
        }

        public void DrawImmediate(GraphicsDevice graphics, Matrix ViewProjection, EntityDrawType Type, Vector4 Tint)
        {
            foreach (EntityDrawBucket b in m_Buckets)
            {
                if (b.Type == Type)
                {
                    DrawImmediate(graphics, ViewProjection, b, Tint);
                }
            }
        }

        public void DrawImmediate(GraphicsDevice graphics, Matrix ViewProjection, EntityDrawBucket bucket, Vector4 Tint)
        {
            graphics.VertexDeclaration = m_VertexDecl;

            // An empty bucket skips the draw call but is still reset below.
            if (bucket.VertexCount > 0)
            {
                bucket.ShaderViewProj.SetValue(ViewProjection);
                bucket.ShaderTint.SetValue(Tint);
                bucket.Shader.CurrentTechnique = bucket.Shader.Techniques[0];
                bucket.Shader.Begin();

                EffectPass pass = bucket.Shader.CurrentTechnique.Passes[0];
                pass.Begin();
                // This draws from the bucket's own vertex array and bypasses the dynamic buffer.
                // The count VertexCount / 2 is two triangles per four-vertex quad, so 3 quads with
                // 12 vertices give 6 triangles.
                graphics.DrawUserIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    bucket.Vertices,
                    0,
                    bucket.VertexCount,
                    m_Indices,
                    0,       //take first index...
                    bucket.VertexCount / 2
                );
                pass.End();
                bucket.Shader.End();
            }

            // Clears the bucket after the draw, so a later Draw in the same frame will not draw
            // these quads again.
            bucket.Reset();
        }
        void CommitBuckets()
        {
            // Later calls before the next Reset return at once and reuse the StartIndex and
            // PrimCount values already stored.
            if (m_CommitDone) { return; }
            m_CommitDone = true;
            int vertSize = VertexPositionColorTexture.SizeInBytes;

            // When this frame's buckets do not all fit after the last frame's, the run starts
            // again at vertex 0 and its first copy discards the buffer the device may still be
            // drawing from.
            int FrameVertices = 0;
            // Sums every queued vertex so the wrap decision is made once for the whole frame.
            foreach (EntityDrawBucket b in m_Buckets) { FrameVertices += b.VertexCount; }
            SetDataOptions Options = SetDataOptions.NoOverwrite;
            if (m_LastVertexInBufer + FrameVertices > m_VertexCountMax) { m_LastVertexInBufer = 0; Options = SetDataOptions.Discard; }

            //Push vertices into buffer

            foreach (EntityDrawBucket b in m_Buckets)
            {
                if (b.VertexCount > 0)
                {

                    // A frame larger than the whole buffer still wraps back to vertex 0 when the
                    // bucket's run would pass its end, rather than splitting the run.
                    if (m_LastVertexInBufer + b.VertexCount > m_VertexCountMax) { m_LastVertexInBufer = 0; }
                    // The offset is given in bytes, so the vertex slot is multiplied by the vertex
                    // size.
                    m_VertexBuffer.SetData(
                        m_LastVertexInBufer * vertSize,
                        b.Vertices,
                        0,
                        b.VertexCount,
                        vertSize,
                        Options);
                    // Only the first copy after a wrap may discard; later copies in the frame
                    // append to the same buffer.
                    Options = SetDataOptions.NoOverwrite;

                    // PrimCount and StartIndex are read later by Draw, which is why they are kept
                    // after the bucket's vertices are cleared below.
                    b.PrimCount = b.VertexCount / 2;
                    // Turns the vertex offset into an index offset at six indices per four
                    // vertices. A bucket written at vertex 40 starts at index 60, which is the
                    // first index of quad 10.
                    b.StartIndex = (m_LastVertexInBufer * 6) / 4;
                    m_LastVertexInBufer += b.VertexCount;
                    // The vertices now live in the GPU buffer, so the bucket is emptied for the
                    // next frame's quads.
                    b.Reset();
                }
                else
                {
                    // Without this, Draw would reuse the previous frame's count for a bucket that
                    // is empty now.
                    b.PrimCount = 0;
                }
            }


        }
        public void Draw(GraphicsDevice graphics, Matrix ViewProjection, Vector4 Tint)
        {
            CommitBuckets();
            // Binds the whole dynamic buffer from vertex 0. Each bucket's place in it comes only
            // through StartIndex, because the static indices were built from vertex 0 onward.
            graphics.Vertices[0].SetSource(m_VertexBuffer, 0, VertexPositionColorTexture.SizeInBytes);
            graphics.Indices = m_IndexBuffer;

            graphics.VertexDeclaration = m_VertexDecl;

            foreach (EntityDrawBucket b in m_Buckets)
            {
                
                if (b.PrimCount > 0)
                {
                    b.ShaderViewProj.SetValue(ViewProjection);
                    b.ShaderTint.SetValue(Tint);
                    b.Shader.CurrentTechnique = b.Shader.Techniques[0];
                    b.Shader.Begin();

                    EffectPass pass = b.Shader.CurrentTechnique.Passes[0];
                    pass.Begin();

                    // The base vertex stays 0 and the full vertex range is declared, because
                    // StartIndex already points at the indices for this bucket's own vertices.
                    graphics.DrawIndexedPrimitives(
                        PrimitiveType.TriangleList, 0, 0, m_VertexCountMax, b.StartIndex, b.PrimCount);

                    pass.End();
                    b.Shader.End();
                }
            }
        }
    }
}
