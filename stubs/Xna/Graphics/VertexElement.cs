// Stand-in for XNA Framework 3.1: VertexElement (the plain device reads no layout, so it holds none).
namespace Microsoft.Xna.Framework.Graphics
{
    public struct VertexElement
    {
    }
}
