using System;
using System.Collections.Generic;
using System.Threading;

namespace LorvoTec
{
    //! runs queued commands in order on a worker thread, and owns the other threads the game starts
    public class ThreadManager
    {
        //! singleton
        static ThreadManager Inst;

        //! return the singleton instance
        public static ThreadManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new ThreadManager();
            }
            return Inst;
        }

        //! commands waiting to run, first in first out
        Queue<ThreadCommand> m_Commands = new Queue<ThreadCommand>();

        //! the worker thread, started by the first command queued while none runs
        Thread m_Worker;

        //! threads started with AddThread
        List<Thread> m_Threads = new List<Thread>();

        //! set by Shutdown: the worker ends once the queue is empty
        bool m_Shutdown;

        //! true while Shutdown runs; threads given to AddThread end when they see it
        public bool IsShutdown
        {
            get { lock (m_Commands) { return m_Shutdown; } }
        }

        //! queue a command; commands run one at a time in the order added
        public void AddCommand(ThreadCommand Command)
        {
            lock (m_Commands)
            {
                m_Commands.Enqueue(Command);
                if (m_Worker == null)
                {
                    m_Worker = new Thread(WorkerRun);
                    m_Worker.IsBackground = true;
                    m_Worker.Start();
                }
                Monitor.Pulse(m_Commands);
            }
        }

        //! start a thread and keep it, so Shutdown can wait for it; it must end once IsShutdown is set
        public void AddThread(Thread NewThread)
        {
            lock (m_Commands)
            {
                m_Threads.Add(NewThread);
            }
            NewThread.IsBackground = true;
            NewThread.Start();
        }

        //! let the worker finish the queued commands, and wait for it and the owned threads to end
        public void Shutdown()
        {
            Thread worker;
            List<Thread> threads;
            lock (m_Commands)
            {
                m_Shutdown = true;
                Monitor.Pulse(m_Commands);
                worker = m_Worker;
                threads = new List<Thread>(m_Threads);
                m_Threads.Clear();
            }
            if (worker != null)
            {
                worker.Join();
            }
            foreach (Thread t in threads)
            {
                t.Join();
            }
            // Everything has ended; later commands and threads start afresh.
            lock (m_Commands)
            {
                m_Shutdown = false;
            }
        }

        //! the worker: run commands until shut down with nothing left to run
        void WorkerRun()
        {
            while (true)
            {
                ThreadCommand command;
                lock (m_Commands)
                {
                    while (m_Commands.Count == 0 && !m_Shutdown)
                    {
                        Monitor.Wait(m_Commands);
                    }
                    if (m_Commands.Count == 0)
                    {
                        m_Worker = null;
                        return;
                    }
                    command = m_Commands.Dequeue();
                }
                // A failing command is logged, and the commands after it still run.
                try
                {
                    command.Execute();
                }
                catch (Exception Ex)
                {
                    Debug.GetInstance().AddText("Thread command exception: " + Ex.Message);
                }
            }
        }
    }
}
