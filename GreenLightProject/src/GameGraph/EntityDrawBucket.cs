/*
 * Collects textured, coloured quads of one draw type into a fixed vertex array and describes how a
 * texture atlas is cut into tiles. AddQuad appends four vertices at a time and Reset discards
 * them. The atlas methods fill AtlasTileMap with each tile's UV origin and AtlasTileSize with the
 * tile's extent, where a negative X extent mirrors the tile. SetupShader binds the texture and
 * keeps the view-projection and tint parameters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using LorvoTec;

namespace GreenLightProject.GameGraph
{
	class EntityDrawBucket
	{
        public EntityDrawType Type;
        public Effect Shader;
        public EffectParameter ShaderViewProj;
        public EffectParameter ShaderTint;
        /// <summary>
        /// Holds four vertices per quad, so it has room for BucketSize quads. AddQuad writes
        /// without a bound check, so callers must Reset before adding more than BucketSize quads in
        /// one pass, or the array index throws.
        /// </summary>
        public VertexPositionColorTexture[] Vertices;
        public int VertexCount;
        public int BucketSize;
        //Indexbuffer single
        public int StartIndex;
        public int PrimCount;
        /// <summary>
        /// Row-major UV origins indexed by y * width + x. Until an atlas is set up this holds the
        /// single origin (0,0), and the one tile spans the whole texture.
        /// </summary>
        public Vector2[] AtlasTileMap;
        public Vector2 AtlasTileSize;
        public bool AcceptColour;

        public EntityDrawBucket(int Size, EntityDrawType T)
        {
            AcceptColour = true;
            Type = T;
            BucketSize = Size;
            Vertices = new VertexPositionColorTexture[Size*4];
            VertexCount = 0;
            AtlasTileMap = new Vector2[1];
            AtlasTileMap[0] = new Vector2(0.0f, 0.0f);
            AtlasTileSize = new Vector2(1.0f, 1.0f);
        }

        /// <summary>
        /// Mirrors tile 0 by moving its origin to the right edge and negating the width. For
        /// example, origin (0,0) with size (1,1) becomes origin (1,0) with size (-1,1).
        /// </summary>
        public void FlipX(bool FlipX)
        {
            if (FlipX)
            {
                AtlasTileMap[0].X += AtlasTileSize.X;
                AtlasTileSize.X = -AtlasTileSize.X;
            }
        }

        /// <summary>
        /// Gives the same result as SetupAtlas(4, 4, FlipX).
        /// </summary>
        public void Setup4x4Atlas(bool FlipX)
        {
            AtlasTileMap = new Vector2[16];
            AtlasTileSize = new Vector2(0.25f, 0.25f);

            float FoffsetX = 0.0f;
            float XStep = AtlasTileSize.X;
            if (FlipX)
            {
                FoffsetX = AtlasTileSize.X;
                AtlasTileSize.X = -AtlasTileSize.X;
            }

            int cnt = 0;
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 4; x++)
                {
                    AtlasTileMap[cnt] = new Vector2(XStep * x + FoffsetX, AtlasTileSize.Y * y);
                    cnt++;
                }
            }
        }

        /// <summary>
        /// Example SetupAtlas(4, 2, true): the tile size starts at (0.25, 0.5), then X flips to
        /// -0.25 and every origin shifts right by 0.25. Tile 5 (x 1, y 1) gets origin (0.5, 0.5),
        /// and its U runs from 0.5 back to 0.25. XStep keeps the positive step because
        /// AtlasTileSize.X is already negated when the loop runs.
        /// </summary>
        public void SetupAtlas(int Wd, int Ht, bool FlipX)
        {
            AtlasTileMap = new Vector2[Wd * Ht];
            AtlasTileSize = new Vector2(1.0f / Wd, 1.0f / Ht);

            float FoffsetX = 0.0f;
            float XStep = AtlasTileSize.X;
            if (FlipX)
            {
                FoffsetX = AtlasTileSize.X;
                AtlasTileSize.X = -AtlasTileSize.X;
            }

            int cnt = 0;
            for (int y = 0; y < Ht; y++)
            {
                for (int x=0; x < Wd; x++)
                {
                    AtlasTileMap[cnt] = new Vector2(XStep * x + FoffsetX , AtlasTileSize.Y * y );
                    cnt++;
                }
            }
        }

		public void Reset()
		{
			VertexCount = 0;
		}
		
		public void AddQuad(VertexPositionColorTexture v0, VertexPositionColorTexture v1,
			VertexPositionColorTexture v2, VertexPositionColorTexture v3)
		{
			Vertices[VertexCount++] = v0;
			Vertices[VertexCount++] = v1;
			Vertices[VertexCount++] = v2;
			Vertices[VertexCount++] = v3;
		}

        /// <summary>
        /// The effect must expose TextureMap, ViewProj and ColorTint. The last two are kept so they
        /// can be set per draw without a name lookup.
        /// </summary>
        public void SetupShader(Effect sh, Texture2D tex)
        {
            Shader = sh;
            Shader.Parameters["TextureMap"].SetValue(tex);
            ShaderViewProj = Shader.Parameters["ViewProj"];
            ShaderTint = Shader.Parameters["ColorTint"];
        }
	}
}
