using System;
using System.Collections.Generic;

namespace LorvoTec
{
    //! runs a list of script steps in order; each step is a SimpleScriptComm subclass named by the
    //! step's node name in the script doc, looked up under the class prefix given at construction
    public class SimpleScript
    {
        //! namespace prefix of the step classes, e.g. "MyGame.States."
        string m_ClassPrefix;

        //! every step, in script order
        List<SimpleScriptComm> m_Comms;

        //! steps set up and not yet finished
        List<SimpleScriptComm> m_Running;

        //! index of the next step to set up
        int m_Next;

        //! user data handed to the steps through their Setup
        public object ContextData;

        //! ctor
        public SimpleScript(string ClassPrefix)
        {
            m_ClassPrefix = ClassPrefix;
            m_Comms = new List<SimpleScriptComm>();
            m_Running = new List<SimpleScriptComm>();
        }

        //! loads the script doc by name
        public void Load(string DocName)
        {
            Load(PropertyDocCache.GetInstance().PropertyDoc(DocName).GetRoot());
        }

        //! makes one step per child of Root, in order
        public void Load(PropertyNode Root)
        {
            foreach (PropertyNode Child in Root.Children())
            {
                SimpleScriptComm Comm = (SimpleScriptComm)Activator.CreateInstance(FindType(m_ClassPrefix + Child.GetName()));
                Comm.Load(Child);
                m_Comms.Add(Comm);
            }
        }

        //! the step classes live in the game's assembly, so every loaded assembly is searched
        Type FindType(string Name)
        {
            foreach (System.Reflection.Assembly Asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type T = Asm.GetType(Name);
                if (T != null)
                {
                    return T;
                }
            }
            return null;
        }

        //! sets up steps until a blocking one is running, then updates the running steps and drops
        //! the finished ones
        public void Update(float fDeltaTime)
        {
            while (m_Next < m_Comms.Count && !m_Running.Exists(C => C.m_Sync))
            {
                SimpleScriptComm Comm = m_Comms[m_Next++];
                m_Running.Add(Comm);
                Comm.Setup(this);
            }

            foreach (SimpleScriptComm Comm in m_Running)
            {
                Comm.Update(fDeltaTime);
            }

            foreach (SimpleScriptComm Comm in m_Running.FindAll(C => C.m_Finished))
            {
                Comm.Cleanup();
                m_Running.Remove(Comm);
            }
        }
    }
}
