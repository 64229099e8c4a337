// Stand-in for XNA Framework 3.1: GameServiceContainer (the stand-in registers no services).
using System;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        public object GetService(Type type)
        {
            return null;
        }
    }
}
