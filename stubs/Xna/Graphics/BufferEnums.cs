// Stand-in for XNA Framework 3.1: BufferUsage, SetDataOptions, IndexElementSize, PrimitiveType.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    [Flags]
    public enum BufferUsage
    {
        None = 0,
        Points = 64,
        WriteOnly = 8
    }

    public enum SetDataOptions
    {
        None = 0,
        NoOverwrite = 4096,
        Discard = 8192
    }

    public enum IndexElementSize
    {
        SixteenBits = 0,
        ThirtyTwoBits = 1
    }

    public enum PrimitiveType
    {
        PointList = 1,
        LineList = 2,
        LineStrip = 3,
        TriangleList = 4,
        TriangleStrip = 5,
        TriangleFan = 6
    }
}
