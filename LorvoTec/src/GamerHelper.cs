using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace LorvoTec
{
    //! short cuts to the signed-in gamers
    public static class GamerHelper
    {
        //! longest name kept, as long as a gamertag
        const int MaxNameLength = 15;

        //! the gamer signed in on a pad, or null
        public static SignedInGamer GetSignedInGamer(PlayerIndex Index)
        {
            return Gamer.SignedInGamers[Index];
        }

        //! the gamertag of the gamer on a pad, or Default when nobody is signed in there
        public static string GetSignedInGamerTag(PlayerIndex Index, string Default)
        {
            SignedInGamer Player = GetSignedInGamer(Index);
            if (Player == null)
            {
                return Default;
            }
            return Player.Gamertag;
        }

        //! a typed name fit to show: printable characters only, no outer spaces, at most MaxNameLength long
        public static string GetCleanPlayerName(string Name)
        {
            StringBuilder Clean = new StringBuilder();
            foreach (char c in Name)
            {
                if (c >= ' ' && c <= '~')
                {
                    Clean.Append(c);
                }
            }
            string Result = Clean.ToString().Trim();
            if (Result.Length > MaxNameLength)
            {
                Result = Result.Substring(0, MaxNameLength).TrimEnd();
            }
            return Result;
        }

        //! show every signed-in gamer as doing Mode
        public static void SetPresence(GamerPresenceMode Mode)
        {
            foreach (SignedInGamer Player in Gamer.SignedInGamers)
            {
                Player.Presence.PresenceMode = Mode;
            }
        }
    }
}
