using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace LorvoTec
{
    //! a local hi-score table, saved as its own file, with defaults from a data doc
    public class HighScoreTableSimple : StorageConsumer
    {
        string m_Name;

        //! doc with the default entries: one child each, with Name, Score and Data
        string m_DefaultsDoc;

        List<HighScoreTableEntry> m_Entries;

        public HighScoreTableSimple(string Name, string DefaultsDoc)
        {
            m_Name = Name;
            m_DefaultsDoc = DefaultsDoc;
            m_Entries = new List<HighScoreTableEntry>();
        }

        public string Name { get { return m_Name; } }

        //! save file of this table
        string FileName()
        {
            return "HiScores_" + m_Name + ".xml";
        }

        public int Count()
        {
            return m_Entries.Count;
        }

        public HighScoreTableEntry Entry(int Index)
        {
            return m_Entries[Index];
        }

        //! add at the end; SortAndCrop puts it in its place
        public void AddEntry(HighScoreTableEntry Entry)
        {
            m_Entries.Add(Entry);
        }

        //! highest score first (equal scores keep their order), then keep the first Max
        public void SortAndCrop(int Max)
        {
            m_Entries = m_Entries.OrderByDescending(e => e.Score).Take(Max).ToList();
        }

        //! back to the default entries
        public void ResetTable()
        {
            m_Entries.Clear();
            PropertyDoc Doc = PropertyDocCache.GetInstance().PropertyDoc(m_DefaultsDoc);
            foreach (PropertyNode Node in Doc.GetRoot().Children())
            {
                HighScoreTableEntry Entry = new HighScoreTableEntry();
                Entry.Name = Node.FindChildByName("Name").GetString();
                Entry.Score = Node.FindChildByName("Score").GetInt();
                Entry.Data = Node.FindChildByName("Data").GetInt();
                m_Entries.Add(Entry);
            }
        }

        //! the saved table, else the defaults
        public void Load()
        {
            ResetTable();
            StorageManager.GetInstance().LoadStorage(FileName(), this);
        }

        //! write now; the caller commits the container
        public void Save()
        {
            StorageManager.GetInstance().SaveStorage(FileName(), this);
        }

        public override void LoadData(FileStream InputFile)
        {
            XmlSerializer Serializer = new XmlSerializer(typeof(List<HighScoreTableEntry>));
            m_Entries = (List<HighScoreTableEntry>)Serializer.Deserialize(InputFile);
            base.LoadData(InputFile);
        }

        public override void SaveData(FileStream OutputFile)
        {
            XmlSerializer Serializer = new XmlSerializer(typeof(List<HighScoreTableEntry>));
            Serializer.Serialize(OutputFile, m_Entries);
            base.SaveData(OutputFile);
        }
    }
}
