// Stand-in for XNA Framework 3.1: VertexPositionColorTexture.
namespace Microsoft.Xna.Framework.Graphics
{
    public struct VertexPositionColorTexture
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;

        //! position, colour, texture coordinate
        public static readonly VertexElement[] VertexElements = new VertexElement[3];

        public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate)
        {
            Position = position;
            Color = color;
            TextureCoordinate = textureCoordinate;
        }

        public static int SizeInBytes { get { return 24; } }
    }
}
