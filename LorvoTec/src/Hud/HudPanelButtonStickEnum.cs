namespace LorvoTec.Hud
{
    //! the pad sticks a HUD hint can show
    public enum HudPanelButtonStickEnum
    {
        LeftStick
    }
}
