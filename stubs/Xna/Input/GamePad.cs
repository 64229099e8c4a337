// Stand-in for XNA Framework 3.1: GamePad (pads One and Two from the terminal's keyboard; states set by tests).
namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        static readonly GamePadState?[] s_SetStates = new GamePadState?[4];
        static readonly object s_Lock = new object();

        //! Stand-in only: the state GetState gives for this pad from now on (a default state disconnects it).
        //! A test then drives the game, and the terminal's keyboard plays no pad and types into no Guide keyboard.
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            TerminalPad.Disconnect();
            lock (s_Lock)
            {
                s_SetStates[(int)playerIndex] = state;
            }
        }

        //! A state set by a test wins; else pads One and Two read the terminal's keys; else the pad is not connected.
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            lock (s_Lock)
            {
                GamePadState? set = s_SetStates[(int)playerIndex];
                if (set.HasValue)
                {
                    return set.Value;
                }
            }
            if (playerIndex <= PlayerIndex.Two && TerminalPad.IsAvailable)
            {
                return TerminalPad.GetState(playerIndex);
            }
            return new GamePadState();
        }
    }
}
