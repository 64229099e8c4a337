namespace LorvoTec
{
    //! the render targets RenderTargetManager holds, one name per target
    public enum RT
    {
        //! full size: the frame's scene, which the game copies to the screen
        Main,
        //! full-size work targets
        RT0,
        RT1,
        RT2,
        RT3,
        RT4,
        //! half size
        HalfA,
        //! quarter size
        QuarterA,
        QuarterB,
        //! reset markers of the full-size and the small targets
        TARGET_RESET,
        TARGET_RESET_SMALL
    }
}
