// Stand-in for XNA Framework 3.1: PresentationParameters.
namespace Microsoft.Xna.Framework.Graphics
{
    public class PresentationParameters
    {
        public PresentationParameters()
        {
            BackBufferFormat = SurfaceFormat.Color;
            BackBufferCount = 1;
            AutoDepthStencilFormat = DepthFormat.Depth24;
            EnableAutoDepthStencil = true;
            IsFullScreen = false;
        }

        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public int BackBufferCount { get; set; }
        public DepthFormat AutoDepthStencilFormat { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
        public bool IsFullScreen { get; set; }
        public RenderTargetUsage RenderTargetUsage { get; set; }
    }
}
