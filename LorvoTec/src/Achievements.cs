using System.Collections.Generic;
using System.IO;

namespace LorvoTec
{
    //! the game's achievements, their progress, and the unlocks waiting to be shown
    public class Achievements : StorageConsumer
    {
        //! save file
        const string FileName = "Achievements.txt";

        //! singleton
        static Achievements Inst;

        //! every achievement, in the order the achievements screen shows them
        List<Achievement> m_List;

        //! unlocked and not yet shown by the pop-up
        Queue<Achievement> m_Pending;

        //! singleton
        public static Achievements GetInstance()
        {
            if (Inst == null)
            {
                Inst = new Achievements();
            }
            return Inst;
        }

        //! ctor, the fixed list
        public Achievements()
        {
            m_Pending = new Queue<Achievement>();
            m_List = new List<Achievement>();
            m_List.Add(new Achievement("cars_home", "Commuter", "Bring 10000 cars home", 10000));
            m_List.Add(new Achievement("amb_success", "Blue Lights", "Get an ambulance to the hospital in a versus match", 0));
            m_List.Add(new Achievement("game_over_vs", "Rivals", "Finish 10 versus rounds", 10));
            m_List.Add(new Achievement("score_7200", "High Scorer", "Score 7200 with one car", 0));
            m_List.Add(new Achievement("score_10800", "Top Scorer", "Score 10800 with one car", 0));
            m_List.Add(new Achievement("chain_10", "Convoy", "Bring 10 cars of one colour home in a row", 0));
            m_List.Add(new Achievement("chain_20", "Motorcade", "Bring 20 cars of one colour home in a row", 0));
            m_List.Add(new Achievement("chain_30", "Parade", "Bring 30 cars of one colour home in a row", 0));
            m_List.Add(new Achievement("chain_40", "Procession", "Bring 40 cars of one colour home in a row", 0));
            m_List.Add(new Achievement("chain_50", "Cavalcade", "Bring 50 cars of one colour home in a row", 0));
            m_List.Add(new Achievement("chain_60", "Caravan", "Bring 60 cars of one colour home in a row", 0));
            m_List.Add(new Achievement("chain_70", "Green Wave", "Bring 70 cars of one colour home in a row", 0));
        }

        //! all achievements
        public List<Achievement> List { get { return m_List; } }

        //! find by id, null when there is none
        Achievement Find(string Id)
        {
            foreach (Achievement A in m_List)
            {
                if (A.Id == Id)
                {
                    return A;
                }
            }
            return null;
        }

        //! unlock; only the first call counts and queues it for the pop-up
        public void Activate(string Id)
        {
            Achievement A = Find(Id);
            if (A != null && !A.Tick)
            {
                A.Tick = true;
                A.Progress = A.ProgressMax;
                m_Pending.Enqueue(A);
            }
        }

        //! add progress; reaching ProgressMax unlocks it
        public void AddProgress(string Id, int Amount)
        {
            Achievement A = Find(Id);
            if (A != null && !A.Tick)
            {
                A.Progress += Amount;
                if (A.Progress >= A.ProgressMax)
                {
                    Activate(Id);
                }
            }
        }

        //! every achievement is unlocked
        public bool AreAllActive()
        {
            foreach (Achievement A in m_List)
            {
                if (!A.Tick)
                {
                    return false;
                }
            }
            return true;
        }

        //! next unlock to show, null when none waits
        public Achievement PopPending()
        {
            if (m_Pending.Count == 0)
            {
                return null;
            }
            return m_Pending.Dequeue();
        }

        //! lock everything again and clear the progress
        public void Reset()
        {
            foreach (Achievement A in m_List)
            {
                A.Tick = false;
                A.Progress = 0;
            }
            m_Pending.Clear();
        }

        //! save on the thread manager
        public void ScheduleSave()
        {
            ThreadManager.GetInstance().AddCommand(new ThreadCommandStorageSave(FileName, this));
        }

        //! load from storage
        public void Load()
        {
            StorageManager.GetInstance().LoadStorage(FileName, this);
        }

        //! one line per achievement: id, progress, 1 if unlocked
        public override void LoadData(FileStream InputFile)
        {
            StreamReader Reader = new StreamReader(InputFile);
            string Line;
            while ((Line = Reader.ReadLine()) != null)
            {
                string[] Parts = Line.Split(' ');
                Achievement A = Find(Parts[0]);
                if (A != null)
                {
                    A.Progress = int.Parse(Parts[1]);
                    A.Tick = Parts[2] == "1";
                }
            }
            base.LoadData(InputFile);
        }

        public override void SaveData(FileStream OutputFile)
        {
            StreamWriter Writer = new StreamWriter(OutputFile);
            foreach (Achievement A in m_List)
            {
                Writer.WriteLine(A.Id + " " + A.Progress + " " + (A.Tick ? "1" : "0"));
            }
            Writer.Flush();
            base.SaveData(OutputFile);
        }
    }
}
