// Stand-in for XNA Framework 3.1: ButtonState, GamePadDeadZone.
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1
    }

    public enum GamePadDeadZone
    {
        None = 0,
        IndependentAxes = 1,
        Circular = 2
    }
}
