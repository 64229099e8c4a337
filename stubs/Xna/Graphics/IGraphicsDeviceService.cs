// Stand-in for XNA Framework 3.1: IGraphicsDeviceService.
namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }
}
