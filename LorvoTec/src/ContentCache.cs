using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace LorvoTec
{
    //! loads assets of one type through the content manager once and hands out the same asset after
    public class ContentCache<T>
    {
        //! content the assets come from
        ContentManager m_Content;

        //! loaded assets by name
        Dictionary<string, T> m_Assets = new Dictionary<string, T>();

        //! init with the content manager; assets of an earlier one are dropped
        public void Initialise(ContentManager Content)
        {
            m_Content = Content;
            m_Assets.Clear();
        }

        //! the asset of that content name, loaded on first use
        protected T Get(string Name)
        {
            // The start-up load thread precaches while the game thread asks.
            lock (m_Assets)
            {
                T Asset;
                if (!m_Assets.TryGetValue(Name, out Asset))
                {
                    Asset = m_Content.Load<T>(Name);
                    m_Assets.Add(Name, Asset);
                }
                return Asset;
            }
        }
    }
}
