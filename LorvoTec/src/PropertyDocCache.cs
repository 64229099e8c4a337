using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace LorvoTec
{
    // struct for an entry in the list of PropertyDocCaches
    public struct PropertyDocCacheEntry
    {
        public string Name;
        public PropertyDoc Doc;
    }

    // singleton to make sure a Property doc never gets deleted
    public class PropertyDocCache
    {
        // singleton cache
        private static PropertyDocCache Inst;

        // content manager for loading PropertyDocs
        private ContentManager m_Content;

        // our list of PropertyDoc caches
        private List<PropertyDocCacheEntry> m_DocList;

        // singleton accessor
        public static PropertyDocCache GetInstance()
        {
            if (Inst == null)
            {
                Inst = new PropertyDocCache();
            }
            return Inst;
        }

        private PropertyDocCache()
        {
            m_DocList = new List<PropertyDocCacheEntry>();
        }

        // initialise
        public void Initalise(ContentManager Content)
        {
            m_Content = Content;
        }

        // find a entry
        public PropertyDoc Find(string name)
        {
            // Linear search with case-sensitive name comparison.
            foreach (PropertyDocCacheEntry iter in m_DocList)
            {
                if (iter.Name == name)
                {
                    return iter.Doc;
                }
            }

            return null;
        }

        //add a new doc, or return the one already there
        public PropertyDoc PropertyDoc(string Name)
        {
            // A cache miss loads the doc and adds it. Later calls with the same name get the same
            // instance back.
            PropertyDoc Doc = Find(Name);
            if (Doc == null)
            {
                return LoadPropertyDoc(Name);
            }
            return Doc;
        }


        // loads a doc from the content
        private PropertyDoc LoadPropertyDoc(string name)
        {
            // make new entry
            PropertyDocCacheEntry newDoc;
            newDoc.Name = name;
            // If Load throws, the exception reaches the caller and no entry is added, so a later
            // call tries the load again.
            newDoc.Doc = m_Content.Load<PropertyDoc>(name);
            m_DocList.Add(newDoc);
            // Each real load is logged, which makes cache misses visible on the debug console.
            Debug.GetInstance().AddText("Loaded Doc: " + name);
            return newDoc.Doc;
        }

        // writes the precache calls for all loaded docs to a file
        private void DumpPreCacheFile()
        {
            // Any failure, such as no storage container, is swallowed, and the dump is skipped.
            try
            {
                StorageContainer container = StorageManager.GetInstance().GetStorageContainer();
                string filename = Path.Combine(container.Path, "PropertyDocCache.txt");
                using (StreamWriter Writer = new StreamWriter(filename))
                {
                    foreach (PropertyDocCacheEntry iter in m_DocList)
                    {
                        // Each line is a C# call that loads this doc again, so the file can be
                        // pasted in to preload the same set.
                        string str = "PropertyDocCache.GetInstance().PropertyDoc(\"" + iter.Name + "\");";
                        // Backslashes in the name are doubled so they stay literal inside a C#
                        // string.
                        str = str.Replace(@"\", @"\\");
                        Writer.WriteLine(str);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
