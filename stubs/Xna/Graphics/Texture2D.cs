// Stand-in for XNA Framework 3.1: Texture2D (a blank texture of a given size; keeps the data it is given).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D : Texture
    {
        //! size of the blank placeholder made for a texture loaded from content
        internal const int PlaceholderSize = 64;

        Array m_Data;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, 1, TextureUsage.None, SurfaceFormat.Color)
        {
        }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : base(graphicsDevice)
        {
            Width = width;
            Height = height;
            LevelCount = numberLevels;
            TextureUsage = usage;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public SurfaceFormat Format { get; private set; }
        public TextureUsage TextureUsage { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            m_Data = (T[])data.Clone();
        }

        public void GetData<T>(T[] data) where T : struct
        {
            if (m_Data is T[])
            {
                Array.Copy(m_Data, data, Math.Min(m_Data.Length, data.Length));
            }
        }
    }
}
