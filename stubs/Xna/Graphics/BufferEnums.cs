// Stand-in for XNA Framework 3.1: BufferUsage, SetDataOptions, IndexElementSize, PrimitiveType.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    [Flags]
    public enum BufferUsage
    {
        None = 0,
        WriteOnly = 8
    }

    public enum SetDataOptions
    {
        NoOverwrite = 4096,
        Discard = 8192
    }

    public enum IndexElementSize
    {
        SixteenBits = 0
    }

    public enum PrimitiveType
    {
        LineList = 2,
        TriangleList = 4
    }
}
