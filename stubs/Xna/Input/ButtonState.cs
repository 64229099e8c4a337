// Stand-in for XNA Framework 3.1: ButtonState.
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1
    }
}
