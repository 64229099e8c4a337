// Stand-in for XNA Framework 3.1: SignedInGamer (one per connected pad, "Player1".."Player4"; tests may sign in others).
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class SignedInGamer : Gamer
    {
        //! the gamer of each pad, kept so that its presence stays
        static readonly SignedInGamer[] s_PadGamers = new SignedInGamer[4];

        //! gamers signed in by a test, by pad
        static readonly SignedInGamer[] s_TestGamers = new SignedInGamer[4];

        static readonly object s_Lock = new object();

        SignedInGamer(PlayerIndex playerIndex, string gamertag, bool isSignedInToLive)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
            IsSignedInToLive = isSignedInToLive;
            Presence = new GamerPresence();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPresence Presence { get; private set; }
        public bool IsSignedInToLive { get; private set; }

        //! Stand-in only, for tests: signs in a gamer with this gamertag on this pad, whether or not the pad is connected.
        public static SignedInGamer SimulateSignIn(PlayerIndex playerIndex, string gamertag, bool isSignedInToLive)
        {
            lock (s_Lock)
            {
                SignedInGamer gamer = new SignedInGamer(playerIndex, gamertag, isSignedInToLive);
                s_TestGamers[(int)playerIndex] = gamer;
                return gamer;
            }
        }

        //! Stand-in only, for tests: takes back a gamer SimulateSignIn signed in on this pad.
        public static void SimulateSignOut(PlayerIndex playerIndex)
        {
            lock (s_Lock)
            {
                s_TestGamers[(int)playerIndex] = null;
            }
        }

        internal static SignedInGamerCollection Current()
        {
            lock (s_Lock)
            {
                List<SignedInGamer> gamers = new List<SignedInGamer>();
                for (int i = 0; i < 4; i++)
                {
                    if (s_TestGamers[i] != null)
                    {
                        gamers.Add(s_TestGamers[i]);
                    }
                    else if (GamePad.GetState((PlayerIndex)i).IsConnected)
                    {
                        if (s_PadGamers[i] == null)
                        {
                            s_PadGamers[i] = new SignedInGamer((PlayerIndex)i, "Player" + (i + 1), false);
                        }
                        gamers.Add(s_PadGamers[i]);
                    }
                }
                return new SignedInGamerCollection(gamers);
            }
        }
    }
}
