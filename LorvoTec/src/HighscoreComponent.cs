using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;

namespace LorvoTec
{
    //! holds the scores per leaderboard and the global messages, and saves them from its own
    //! thread. Exchanging them with other consoles over LIVE is not rebuilt, so it holds what
    //! is on this machine.
    public class HighscoreComponent : StorageConsumer
    {
        //! save file
        const string FileName = "Highscores.txt";

        //! leaderboards: 0, then one per table (table index + 1)
        const int MaxCategories = 7;

        //! seconds of game time between saves
        const float SaveInterval = 5.0f;

        //! the running component
        public static HighscoreComponent Global;

        //! set when ThreadRun has ended after the thread manager shut down
        public static volatile bool Finalised = false;

        //! game time since the last save, added by the game loop
        public static float TimeAcc = 0.0f;

        //! the score lists
        public PoolAllocator<List<Highscore>> m_ListPool;

        //! exchanges with other consoles, shown by the debug screen: none, as exchanging is not rebuilt
        public int TotalExchanges;

        //! scores per leaderboard, in rank order
        List<Highscore>[] m_Scores;

        //! messages shown on the title banner, one per kind
        List<Highscore> m_Messages;

        //! changed since the last save
        bool m_Dirty;

        //! the lists are changed on the game thread and saved on this component's thread
        object m_Lock = new object();

        //! Session is the LIVE session scores were exchanged over; exchanging is not rebuilt and
        //! callers pass null. Saves go to the StorageManager's container, named after the title.
        public HighscoreComponent(Game game, object Session, string Title)
        {
            m_ListPool = new PoolAllocator<List<Highscore>>(MaxCategories + 1, MaxCategories + 1);
            m_Scores = new List<Highscore>[MaxCategories];
            for (int i = 0; i < MaxCategories; i++)
            {
                m_Scores[i] = m_ListPool.Allocate();
            }
            m_Messages = m_ListPool.Allocate();
            Finalised = false;
            Global = this;
        }

        //! thread body: loads once storage is ready, saves changes, ends with the thread manager
        public void ThreadRun()
        {
            ThreadManager.GetInstance().AddCommand(new ThreadCommandStorageUpdate());
            while (!ThreadManager.GetInstance().IsShutdown)
            {
                if (TimeAcc > SaveInterval)
                {
                    TimeAcc = 0.0f;
                    SaveIfDirty();
                }
                Thread.Sleep(10);
            }
            SaveIfDirty();
            Finalised = true;
        }

        //! write now when something changed
        void SaveIfDirty()
        {
            if (m_Dirty)
            {
                m_Dirty = false;
                StorageManager.GetInstance().SaveStorage(FileName, this);
                StorageManager.GetInstance().CommitContainer();
            }
        }

        //! load the saved scores and messages
        public void DoLoadFromDisk()
        {
            StorageManager.GetInstance().LoadStorage(FileName, this);
        }

        //! copy a leaderboard into Buffer; returns the count copied
        public int GetHighscores(Highscore[] Buffer, int Category)
        {
            lock (m_Lock)
            {
                List<Highscore> List = m_Scores[Category];
                int Count = System.Math.Min(List.Count, Buffer.Length);
                List.CopyTo(0, Buffer, 0, Count);
                return Count;
            }
        }

        //! a score of this machine's gamer goes into its leaderboard, in rank order (highest first)
        public void AddHighscore(int Category, string Gamer, long Score, string Message)
        {
            Highscore H = new Highscore();
            H.Gamer = Gamer;
            H.Score = Score;
            H.Message = Message;
            lock (m_Lock)
            {
                List<Highscore> List = m_Scores[Category];
                int Rank = List.FindIndex(h => h.Score < Score);
                List.Insert(Rank < 0 ? List.Count : Rank, H);
                m_Dirty = true;
            }
        }

        //! friends' scores: every score held is from this machine's gamers
        public int GetHighscoresFriends(Highscore[] Buffer, int Category)
        {
            return GetHighscores(Buffer, Category);
        }

        public List<Highscore> GetGlobalMessages()
        {
            return m_Messages;
        }

        //! a message of the day/week/month replaces the one of its kind; the other kinds (ban,
        //! uban, purge, wipe) are commands to the LIVE exchange and do nothing here
        public void SetNewGlobalMessage(string Kind, string Text)
        {
            if (Kind != "motd" && Kind != "motw" && Kind != "motm")
            {
                return;
            }
            lock (m_Lock)
            {
                m_Messages.RemoveAll(m => m.Gamer == Kind);
                Highscore Message = new Highscore();
                Message.Gamer = Kind;
                Message.Message = Text;
                m_Messages.Add(Message);
                m_Dirty = true;
            }
        }

        //! counts to the debug console
        public void DumpStats()
        {
            for (int i = 0; i < MaxCategories; i++)
            {
                Debug.GetInstance().AddText("Cat" + i + ": " + m_Scores[i].Count + " scores");
            }
            Debug.GetInstance().AddText("Messages: " + m_Messages.Count + ", exchanges: " + TotalExchanges);
        }

        //! one line each: leaderboard number or "m" for a message, then the encoded score
        public override void LoadData(FileStream InputFile)
        {
            StreamReader Reader = new StreamReader(InputFile);
            lock (m_Lock)
            {
                string Line;
                while ((Line = Reader.ReadLine()) != null)
                {
                    string[] Parts = Line.Split('\t');
                    Highscore H = new Highscore();
                    H.Gamer = Parts[1];
                    H.Score = long.Parse(Parts[2]);
                    H.Message = Parts[3];
                    if (Parts[0] == "m")
                    {
                        m_Messages.Add(H);
                    }
                    else
                    {
                        m_Scores[int.Parse(Parts[0])].Add(H);
                    }
                }
            }
            base.LoadData(InputFile);
        }

        public override void SaveData(FileStream OutputFile)
        {
            StreamWriter Writer = new StreamWriter(OutputFile);
            StringFormat Format = new StringFormat();
            lock (m_Lock)
            {
                for (int i = 0; i < MaxCategories; i++)
                {
                    foreach (Highscore H in m_Scores[i])
                    {
                        H.Encode(Format);
                        Writer.WriteLine(i + "\t" + Format.c_str().ToString());
                    }
                }
                foreach (Highscore H in m_Messages)
                {
                    H.Encode(Format);
                    Writer.WriteLine("m\t" + Format.c_str().ToString());
                }
            }
            Writer.Flush();
            base.SaveData(OutputFile);
        }
    }
}
