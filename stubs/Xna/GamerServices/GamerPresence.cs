// Stand-in for XNA Framework 3.1: GamerPresence (stored, shown to nobody).
namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class GamerPresence
    {
        internal GamerPresence()
        {
            PresenceMode = GamerPresenceMode.None;
        }

        public GamerPresenceMode PresenceMode { get; set; }
    }
}
