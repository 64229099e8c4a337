// Stand-in for XNA Framework 3.1: Color, a packed 8-bit RGBA colour (in Microsoft.Xna.Framework.Graphics, as in 3.1).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        private uint m_Packed;

        public byte R { get { return (byte)m_Packed; } set { m_Packed = (m_Packed & 0xFFFFFF00u) | value; } }
        public byte G { get { return (byte)(m_Packed >> 8); } set { m_Packed = (m_Packed & 0xFFFF00FFu) | ((uint)value << 8); } }
        public byte B { get { return (byte)(m_Packed >> 16); } set { m_Packed = (m_Packed & 0xFF00FFFFu) | ((uint)value << 16); } }
        public byte A { get { return (byte)(m_Packed >> 24); } set { m_Packed = (m_Packed & 0x00FFFFFFu) | ((uint)value << 24); } }

        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Gray { get { return new Color(128, 128, 128, 255); } }
        public static Color AliceBlue { get { return new Color(240, 248, 255, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237, 255); } }

        public Color(byte r, byte g, byte b, byte a)
        {
            m_Packed = r | ((uint)g << 8) | ((uint)b << 16) | ((uint)a << 24);
        }

        //! Components from 0 to 1, clamped, as XNA 3.1 does (so new Color(1, 1, 1, a) is white).
        public Color(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        public Color(Vector4 v)
            : this(v.X, v.Y, v.Z, v.W)
        {
        }

        private static byte ToByte(float f)
        {
            f = (f < 0f) ? 0f : (f > 1f) ? 1f : f;
            return (byte)Math.Round(f * 255f);
        }
    }
}
