// Stand-in for XNA Framework 3.1: GamePadButtons.
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadButtons
    {
        Buttons m_Buttons;

        public GamePadButtons(Buttons buttons)
        {
            m_Buttons = buttons;
        }

        /// <summary>
        /// Only LeftShoulder; XNA also exposes A, B, Start and the rest.
        /// </summary>
        public ButtonState LeftShoulder
        {
            get { return (m_Buttons & Buttons.LeftShoulder) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        }
    }
}
