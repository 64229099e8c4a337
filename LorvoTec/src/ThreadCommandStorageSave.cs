namespace LorvoTec
{
    //! thread command that saves one consumer to its file and flushes the container
    public class ThreadCommandStorageSave : ThreadCommand
    {
        string m_FileName;
        StorageConsumer m_Consumer;

        public ThreadCommandStorageSave(string FileName, StorageConsumer Consumer)
        {
            m_FileName = FileName;
            m_Consumer = Consumer;
        }

        public override void Execute()
        {
            StorageManager.GetInstance().SaveStorage(m_FileName, m_Consumer);
            StorageManager.GetInstance().CommitContainer();
            base.Execute();
        }
    }
}
