// Stand-in for XNA Framework 3.1: StorageDevice (a folder: XNA_STORAGE_ROOT, else storage/ under the program's folder).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice(string rootPath)
        {
            RootPath = rootPath;
        }

        //! the device the selector hands out: the folder is read from the environment each time
        internal static StorageDevice Select()
        {
            string root = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(AppContext.BaseDirectory, "storage");
            }
            return new StorageDevice(root);
        }

        internal string RootPath { get; private set; }

        public bool IsConnected { get { return true; } }

        //! raised when a device is pulled or plugged in; a folder never is
        public static event EventHandler<EventArgs> DeviceChanged
        {
            add { }
            remove { }
        }

        //! creates (if needed) and returns the folder root/titleName
        public StorageContainer OpenContainer(string titleName)
        {
            string path = Path.Combine(RootPath, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }
}
