using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! holds the game's fonts by FontEnum
    public class FontManager
    {
        //! singleton
        static FontManager Inst;

        //! registered fonts
        Dictionary<FontEnum, SpriteFont> m_Fonts;

        //! singleton
        public static FontManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new FontManager();
            }
            return Inst;
        }

        //! ctor
        public FontManager()
        {
            m_Fonts = new Dictionary<FontEnum, SpriteFont>();
        }

        //! nothing to set up: the fonts come in through AddFont
        public void Initialise(ContentManager Content)
        {
        }

        //! register a font; a second font under the same name replaces the first
        public void AddFont(FontEnum Name, SpriteFont Font)
        {
            m_Fonts[Name] = Font;
        }

        //! the font registered under Name; throws when none is
        public SpriteFont Font(FontEnum Name)
        {
            return m_Fonts[Name];
        }
    }
}
