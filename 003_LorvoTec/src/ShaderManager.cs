using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! loads effects through the content manager once and hands out the same effect after
    public class ShaderManager
    {
        //! singleton
        static ShaderManager Inst;

        //! content the effects come from
        ContentManager m_Content;

        //! loaded effects by name
        Dictionary<string, Effect> m_Shaders;

        //! singleton
        public static ShaderManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new ShaderManager();
            }
            return Inst;
        }

        //! ctor
        public ShaderManager()
        {
            m_Shaders = new Dictionary<string, Effect>();
        }

        //! init with the content manager; effects of an earlier one are dropped
        public void Initialise(ContentManager Content)
        {
            m_Content = Content;
            m_Shaders.Clear();
        }

        //! the effect of that content name, loaded on first use
        public Effect Shader(string Name)
        {
            Effect Fx;
            if (!m_Shaders.TryGetValue(Name, out Fx))
            {
                Fx = m_Content.Load<Effect>(Name);
                m_Shaders.Add(Name, Fx);
            }
            return Fx;
        }
    }
}
