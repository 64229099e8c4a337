/*
 * Keeps an in-memory list of finished-game records and stores it as XML through the storage
 * manager. AddEntry appends under a lock on the LogBook and queues a ThreadCommandLogBook. That
 * command's Execute runs DoSave on the shared instance in GLPMain.m_LogBook, which writes
 * "LogBook.xml" through SaveData and then commits the container. Load goes the other way: LoadData
 * replaces the whole list with what the file holds. DumpEntries writes one line per entry to the
 * debug output.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LorvoTec;

namespace GreenLightProject.GameGraph
{
    public class ThreadCommandLogBook : ThreadCommand
    {
        public ThreadCommandLogBook() : base()
        {
        }

        /// <summary>
        /// Saves through the shared GLPMain.m_LogBook rather than the LogBook that queued the
        /// command, then lets the base command finish.
        /// </summary>
        public override void Execute()
        {
            GLPMain.m_LogBook.DoSave();
            base.Execute();
        }
    }

    public class LogBookEntry
    {
        public string User;
        public DateTime When;
        public int Duration;
        public int Cars;
        public int Wave;
        public int Score;
        public int AmbCount;
        public int GameType;
        public int PlayerCount;
        public int Map;

        /// <summary>
        /// When is stamped at construction, so an entry records when it was created, not when it
        /// was saved.
        /// </summary>
        public LogBookEntry() : base()
        {
            When = DateTime.Now;
            Map = 0;
            GameType = 0;// 0 - single, 1 - versus
        }


    }

    public class LogBook: StorageConsumer
    {
        List<LogBookEntry> m_List;

        public LogBook()
        {
            m_List = new List<LogBookEntry>();
        }

        /// <summary>
        /// The lock covers only the append. Every call queues its own save command, so three adds
        /// in a row queue three full saves.
        /// </summary>
        public void AddEntry(LogBookEntry entry)
        {
            lock (this)
            {
                m_List.Add(entry);
            }
            ThreadManager.GetInstance().AddCommand(new ThreadCommandLogBook());
        }

        public void DumpEntries()
        {
            LorvoTec.Debug.GetInstance().AddText("Log Book Dump ---------------------");
            String ModeString, EntryString;

            foreach (LogBookEntry Entry in m_List)
            {
                // Only GameType 0 prints as single ("S "); any other value prints as "VS ". Score,
                // Wave and When are not printed.
                if (Entry.GameType == 0)
                    ModeString = "S " ;
                else
                    ModeString = "VS ";

                EntryString = ModeString + Entry.PlayerCount + " | " + Entry.User + " | Map"
                    + Entry.Map + " | " + Entry.Duration + "secs | " 
                    + Entry.Cars + "cars | "  + Entry.AmbCount + "ambs";
                
                LorvoTec.Debug.GetInstance().AddText(EntryString);
            }
            LorvoTec.Debug.GetInstance().AddText("End of Log Book -------------------");
        }

        public void DoSave()
        {
            StorageManager.GetInstance().SaveStorage("LogBook.xml", this);
            StorageManager.GetInstance().CommitContainer();
        }

        public void Load()
        {
            StorageManager.GetInstance().LoadStorage("LogBook.xml", this);
        }

        public override void LoadData(FileStream InputFile)
        {
            XmlSerializer Serializer = new XmlSerializer(typeof(List<LogBookEntry>));
            XmlReaderSettings Settings = new XmlReaderSettings();
            // With a null resolver the reader does not fetch external entities or DTDs that the
            // file refers to.
            Settings.XmlResolver = null;
            XmlReader Reader = XmlReader.Create(InputFile, Settings);
            // Replaces the list wholesale, so any entries added before Load are dropped.
            m_List = (List<LogBookEntry>)Serializer.Deserialize(Reader);
            base.LoadData(InputFile);
        }

        public override void SaveData(FileStream OutputFile)
        {
            XmlSerializer Serializer = new XmlSerializer(typeof(List<LogBookEntry>));
            // Held while the list is written, so an entry added meanwhile waits for its own save.
            lock (this)
            {
                Serializer.Serialize(OutputFile, m_List);
            }
            base.SaveData(OutputFile);
        }

    }

}
