// Stand-in for XNA Framework 3.1: GameComponentCollection.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
    }
}
