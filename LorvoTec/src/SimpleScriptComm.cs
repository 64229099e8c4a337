namespace LorvoTec
{
    //! one step of a SimpleScript, made by reflection from the step's class name
    public class SimpleScriptComm
    {
        //! a blocking step holds the script's next step until it has finished
        protected internal bool m_Sync;
        //! set by the step when it is done; the script then cleans it up and drops it
        protected internal bool m_Finished;

        //! reads the step's own keys from its node in the script doc
        public virtual void Load(PropertyNode ParentNode)
        {
        }

        //! called once when the script reaches the step
        public virtual void Setup(SimpleScript Context)
        {
        }

        //! called every frame from setup until the step has finished
        public virtual void Update(float fDeltaTime)
        {
        }

        //! called once after the step has finished
        public virtual void Cleanup()
        {
        }
    }
}
