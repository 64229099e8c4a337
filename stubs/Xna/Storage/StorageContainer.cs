// Stand-in for XNA Framework 3.1: StorageContainer (a folder under the device's root).
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer : IDisposable
    {
        internal StorageContainer(StorageDevice device, string titleName, string path)
        {
            StorageDevice = device;
            TitleName = titleName;
            Path = path;
        }

        public StorageDevice StorageDevice { get; private set; }
        public string TitleName { get; private set; }
        public string Path { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
