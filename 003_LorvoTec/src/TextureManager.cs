using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! loads textures through the content manager once and hands out the same texture after
    public class TextureManager
    {
        //! singleton
        static TextureManager Inst;

        //! content the textures come from
        ContentManager m_Content;

        //! loaded textures by name
        Dictionary<string, Texture2D> m_Textures;

        //! singleton
        public static TextureManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new TextureManager();
            }
            return Inst;
        }

        //! ctor
        public TextureManager()
        {
            m_Textures = new Dictionary<string, Texture2D>();
        }

        //! init with the content manager; textures of an earlier one are dropped
        public void Initialise(ContentManager Content)
        {
            m_Content = Content;
            m_Textures.Clear();
        }

        //! the texture of that content name, loaded on first use
        public Texture2D Texture(string Name)
        {
            // The start-up load thread precaches textures while the game thread asks for them.
            lock (m_Textures)
            {
                Texture2D Tex;
                if (!m_Textures.TryGetValue(Name, out Tex))
                {
                    Tex = m_Content.Load<Texture2D>(Name);
                    m_Textures.Add(Name, Tex);
                }
                return Tex;
            }
        }
    }
}
