namespace LorvoTec
{
    //! a piece of work that the ThreadManager runs on its worker thread
    public class ThreadCommand
    {
        //! do the work; overrides call the base last
        public virtual void Execute()
        {
        }
    }
}
