// Stand-in for XNA Framework 3.1: SurfaceFormat, DepthFormat, MultiSampleType, RenderTargetUsage, TextureUsage.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Unknown = -1,
        Color = 1,
        Bgr32 = 2,
        Bgr565 = 3,
        Alpha8 = 15,
        Single = 36,
        Vector2 = 37,
        Vector4 = 38,
        HalfVector4 = 42,
        Rgba64 = 43
    }

    public enum DepthFormat
    {
        Unknown = -1,
        Depth15Stencil1 = 56,
        Depth16 = 54,
        Depth24 = 51,
        Depth24Stencil8 = 48,
        Depth32 = 52
    }

    public enum MultiSampleType
    {
        None = 0,
        NonMaskable = 1,
        TwoSamples = 2,
        FourSamples = 4
    }

    public enum RenderTargetUsage
    {
        DiscardContents = 0,
        PreserveContents = 1,
        PlatformContents = 2
    }

    [Flags]
    public enum TextureUsage
    {
        None = 0,
        AutoGenerateMipMap = 1024,
        Linear = 1073741824,
        Tiled = -2147483648
    }
}
