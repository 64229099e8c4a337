// Stand-in for XNA Framework 3.1: GameTime.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; internal set; }
    }
}
