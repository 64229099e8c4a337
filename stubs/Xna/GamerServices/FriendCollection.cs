// Stand-in for XNA Framework 3.1: FriendCollection (nobody has friends here).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class FriendCollection : ReadOnlyCollection<Gamer>
    {
        internal FriendCollection()
            : base(new List<Gamer>())
        {
        }
    }
}
