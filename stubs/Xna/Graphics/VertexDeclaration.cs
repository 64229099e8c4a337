// Stand-in for XNA Framework 3.1: VertexDeclaration (the plain device reads no layout).
namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }
}
