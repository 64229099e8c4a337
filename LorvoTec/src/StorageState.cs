namespace LorvoTec
{
    //! where the storage manager stands with its device
    public enum StorageState
    {
        //! no device yet: a selector is pending or about to be shown
        Wait,
        //! a device is connected and the container is open
        OK,
        //! the player picked no device; the error screen asks what to do
        NoStorageError,
        //! the player chose to go on without storage; loads and saves do nothing
        NoStorage,
    }
}
