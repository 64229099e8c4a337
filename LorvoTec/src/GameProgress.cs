using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace LorvoTec
{
    //! the game's title, trial state, unlockable items and session values
    public class GameProgress : StorageConsumer
    {
        //! save file
        const string FileName = "GameProgress.txt";

        //! version shown with the short title
        const string Version = "v1.1";

        //! singleton
        static GameProgress Inst;

        //! names the storage container and the Guide dialogs
        static string m_Title;
        static string m_ShortTitle;

        //! items from the init doc, with their saved state
        List<GameProgressItem> m_Items;

        //! values kept for this run only
        Dictionary<string, string> m_Session;

        //! every item unlocked (full game only)
        bool m_GlobalUnlock;

        //! singleton
        public static GameProgress GetInstance()
        {
            if (Inst == null)
            {
                Inst = new GameProgress();
            }
            return Inst;
        }

        public GameProgress()
        {
            m_Items = new List<GameProgressItem>();
            m_Session = new Dictionary<string, string>();
        }

        //! set before anything opens storage
        public static void SetTitle(string Title, string ShortTitle)
        {
            m_Title = Title;
            m_ShortTitle = ShortTitle;
        }

        public static string GetTitle()
        {
            return m_Title;
        }

        //! short title and version, e.g. "CC v1.1"
        public string GetVersion()
        {
            return m_ShortTitle + " " + Version;
        }

        //! the game runs unpaid; answers from the Guide
        public bool IsTrial()
        {
            return Guide.IsTrialMode;
        }

        //! the demo is the trial
        public bool IsDemo()
        {
            return IsTrial();
        }

        //! read the items: one child per item, named by its id, with Desc, DescInTrial,
        //! TriggerDesc, Trigger (id whose use unlocks it), Trial and Locked; a new session begins
        public void LoadInital(string DocName)
        {
            PropertyDoc Doc = PropertyDocCache.GetInstance().PropertyDoc(DocName);
            m_Items.Clear();
            m_GlobalUnlock = false;
            m_Session.Clear();
            foreach (PropertyNode Node in Doc.GetRoot().Children())
            {
                GameProgressItem Item = new GameProgressItem();
                Item.Id = Node.GetName();
                Item.Desc = GetString(Node, "Desc");
                Item.DescInTrial = GetString(Node, "DescInTrial");
                Item.TriggerDesc = GetString(Node, "TriggerDesc");
                Item.Trigger = GetString(Node, "Trigger");
                PropertyNode Flag = Node.FindChildByName("Trial");
                Item.Trial = Flag != null && Flag.GetBool();
                Flag = Node.FindChildByName("Locked");
                Item.Locked = Flag != null && Flag.GetBool();
                m_Items.Add(Item);
            }
        }

        //! text of a child, "" when absent
        static string GetString(PropertyNode Node, string Name)
        {
            PropertyNode Child = Node.FindChildByName(Name);
            if (Child == null)
            {
                return "";
            }
            return Child.GetString();
        }

        //! load the saved state over the init items
        public void Load()
        {
            StorageManager.GetInstance().LoadStorage(FileName, this);
        }

        //! save on the thread manager
        void Save()
        {
            ThreadManager.GetInstance().AddCommand(new ThreadCommandStorageSave(FileName, this));
        }

        //! find by id, null when there is none
        public GameProgressItem FindItem(string Id)
        {
            foreach (GameProgressItem Item in m_Items)
            {
                if (Item.Id == Id)
                {
                    return Item;
                }
            }
            return null;
        }

        //! open to play: in the trial only trial items, else unlocked ones
        public bool IsItemAvailable(string Id)
        {
            GameProgressItem Item = FindItem(Id);
            if (Item == null)
            {
                return false;
            }
            if (IsTrial())
            {
                return Item.Trial;
            }
            return m_GlobalUnlock || !Item.Locked;
        }

        //! open and never played
        public bool IsItemNew(string Id)
        {
            return IsItemAvailable(Id) && !FindItem(Id).Used;
        }

        //! the item is played: it is no longer new and unlocks the items it triggers
        public void UsedItem(string Id)
        {
            GameProgressItem Used = FindItem(Id);
            if (Used == null)
            {
                return;
            }
            Used.Used = true;
            foreach (GameProgressItem Item in m_Items)
            {
                if (Item.Trigger == Id)
                {
                    Item.Locked = false;
                }
            }
            Save();
        }

        //! unlock every item of the full game
        public void SetGlobalUnlock()
        {
            m_GlobalUnlock = true;
            Save();
        }

        //! "" when not set
        public string GetSessionItem(string Name)
        {
            string Value;
            if (m_Session.TryGetValue(Name, out Value))
            {
                return Value;
            }
            return "";
        }

        public void SetSessionItem(string Name, string Value)
        {
            m_Session[Name] = Value;
        }

        //! first line 1 if all is unlocked, then one line per item: id, 1 if locked, 1 if used
        public override void LoadData(FileStream InputFile)
        {
            StreamReader Reader = new StreamReader(InputFile);
            m_GlobalUnlock = Reader.ReadLine() == "1";
            string Line;
            while ((Line = Reader.ReadLine()) != null)
            {
                string[] Parts = Line.Split(' ');
                GameProgressItem Item = FindItem(Parts[0]);
                if (Item != null)
                {
                    Item.Locked = Parts[1] == "1";
                    Item.Used = Parts[2] == "1";
                }
            }
            base.LoadData(InputFile);
        }

        public override void SaveData(FileStream OutputFile)
        {
            StreamWriter Writer = new StreamWriter(OutputFile);
            Writer.WriteLine(m_GlobalUnlock ? "1" : "0");
            foreach (GameProgressItem Item in m_Items)
            {
                Writer.WriteLine(Item.Id + " " + (Item.Locked ? "1" : "0") + " " + (Item.Used ? "1" : "0"));
            }
            Writer.Flush();
            base.SaveData(OutputFile);
        }
    }
}
