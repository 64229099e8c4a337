// Stand-in for XNA Framework 3.1: DepthStencilBuffer.
namespace Microsoft.Xna.Framework.Graphics
{
    public class DepthStencilBuffer : GraphicsResource
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
            : this(graphicsDevice, width, height, format, MultiSampleType.None, 0)
        {
        }

        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : base(graphicsDevice)
        {
            Width = width;
            Height = height;
            Format = format;
            MultiSampleType = multiSampleType;
            MultiSampleQuality = multiSampleQuality;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public DepthFormat Format { get; private set; }
        public MultiSampleType MultiSampleType { get; private set; }
        public int MultiSampleQuality { get; private set; }
    }
}
