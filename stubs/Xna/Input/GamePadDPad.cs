// Stand-in for XNA Framework 3.1: GamePadDPad.
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadDPad
    {
        public GamePadDPad(ButtonState upValue, ButtonState downValue, ButtonState leftValue, ButtonState rightValue)
            : this()
        {
            Up = upValue;
            Down = downValue;
            Left = leftValue;
            Right = rightValue;
        }

        public ButtonState Up { get; private set; }
        public ButtonState Down { get; private set; }
        public ButtonState Left { get; private set; }
        public ButtonState Right { get; private set; }
    }
}
