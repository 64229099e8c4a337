// Stand-in for XNA Framework 3.1: SpriteBlendMode, SpriteSortMode, SaveStateMode, SpriteEffects.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None = 0,
        AlphaBlend = 1,
        Additive = 2
    }

    public enum SpriteSortMode
    {
        Deferred = 0,
        Immediate = 1
    }

    public enum SaveStateMode
    {
        None = 0
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 256
    }
}
