/*
 * Keeps a list that maps names to RenderModel objects; AddModel registers a model and FindModel
 * looks it up by name.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using System.Collections;
using Microsoft.Xna.Framework.Storage;

namespace LorvoTec
{
    public struct ModelEntry
    {
        public string Name;
        public RenderModel Model;

        public ModelEntry(string name, RenderModel model)
        {
            Name = name;
            Model = model;
        }
    }

    public class RenderModelManager
    {
        GraphicsDeviceManager graphics;
        ContentManager m_Content;
        ArrayList m_ModelList;

        public RenderModelManager(GraphicsDeviceManager Gfx)
        {
            graphics = Gfx;
            m_ModelList = new ArrayList();
        }

        public void Initialise(ContentManager Content)
        {
            m_Content = Content;
        }

        /// <summary>
        /// No check is made for an existing name, and FindModel returns the first match, so a later
        /// entry with the same name is never found.
        /// </summary>
        public void AddModel(string ModelName, RenderModel Model)
        {
            m_ModelList.Add(new ModelEntry(ModelName, Model));
        }

        public RenderModel FindModel(string Name)
        {
            foreach (ModelEntry iter in m_ModelList)
            {
                if (iter.Name == Name)
                {
                    return iter.Model;
                }
            }
            // Returned when no entry has that name; the string comparison is ordinal and
            // case-sensitive.
            return null;
        }
    }
}
