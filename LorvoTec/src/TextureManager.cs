using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! the game's textures by content name, each loaded once
    public class TextureManager : ContentCache<Texture2D>
    {
        //! singleton
        static TextureManager Inst;

        //! singleton
        public static TextureManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new TextureManager();
            }
            return Inst;
        }

        //! the texture of that content name
        public Texture2D Texture(string Name)
        {
            return Get(Name);
        }
    }
}
