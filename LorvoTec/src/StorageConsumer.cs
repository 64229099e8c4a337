using System.IO;

namespace LorvoTec
{
    //! something that reads and writes one save file through the StorageManager
    public class StorageConsumer
    {
        //! read the save file; called only when the file exists
        public virtual void LoadData(FileStream InputFile)
        {
        }

        //! write the save file
        public virtual void SaveData(FileStream OutputFile)
        {
        }
    }
}
