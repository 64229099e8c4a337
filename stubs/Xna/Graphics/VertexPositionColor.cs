// Stand-in for XNA Framework 3.1: VertexPositionColor.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Has no constructor in this stub, unlike XNA, which takes a Vector3 and a Color.
    /// </summary>
    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        //! position, colour
        public static readonly VertexElement[] VertexElements = new VertexElement[2];

        public static int SizeInBytes { get { return 16; } }
    }
}
