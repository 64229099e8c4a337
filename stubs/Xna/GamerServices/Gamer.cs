// Stand-in for XNA Framework 3.1: Gamer.
namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; internal set; }

        //! the gamers signed in now: one per connected pad, plus those a test signed in
        public static SignedInGamerCollection SignedInGamers
        {
            get { return SignedInGamer.Current(); }
        }
    }
}
