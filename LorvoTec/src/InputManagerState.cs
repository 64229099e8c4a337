namespace LorvoTec
{
    //! where the input manager stands with its master pad
    public enum InputManagerState
    {
        //! no master yet: the first pad to press Start or A becomes the master
        ContFind,
        //! the master pad is connected
        OK,
        //! the master pad was pulled; it must come back and press Start
        ContDisconnect,
    }
}
