using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! the game's effects by content name, each loaded once
    public class ShaderManager : ContentCache<Effect>
    {
        //! singleton
        static ShaderManager Inst;

        //! singleton
        public static ShaderManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new ShaderManager();
            }
            return Inst;
        }

        //! the effect of that content name
        public Effect Shader(string Name)
        {
            return Get(Name);
        }
    }
}
