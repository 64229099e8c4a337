// Stand-in for XNA Framework 3.1: DepthStencilBuffer (the project only clears the device's).
namespace Microsoft.Xna.Framework.Graphics
{
    public class DepthStencilBuffer
    {
    }
}
