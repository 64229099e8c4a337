using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace LorvoTec
{
    //! one screen of the game, run by the GameStateStack
    public class GameState
    {
        //! graphics, set by the stack before DoInit
        protected GraphicsDeviceManager m_Graphics;

        //! content, set by the stack before DoInit
        protected ContentManager m_Content;

        //! whether DoInit has run
        bool m_Initialised;

        //! called by the stack when it brings the state in; runs DoInit the first time only
        internal void Init(GraphicsDeviceManager Graphics, ContentManager Content)
        {
            if (m_Initialised)
                return;
            m_Initialised = true;
            m_Graphics = Graphics;
            m_Content = Content;
            DoInit();
        }

        //! set-up, run once when the stack first brings the state in
        protected virtual void DoInit()
        {
        }

        //! called every frame while the state is on the stack
        public virtual void Update(float fDeltaTime)
        {
        }

        //! called every frame while the state is on the stack, bottom state first
        public virtual void Draw()
        {
        }

        //! called when the stack removes the state
        public virtual void Shutdown()
        {
        }

        //! called on the top state when the InputManager reports an error
        public virtual void OnInputManagerError()
        {
        }

        //! called on the top state when the StorageManager reports an error
        public virtual void OnStorageManagerError()
        {
        }
    }
}
