// Stand-in for XNA Framework 3.1: GraphicsDeviceManager (owns the plain GraphicsDevice).
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager
    {
        GraphicsDevice m_Device;

        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.GraphicsDeviceManager = this;
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }

        //! The device is made on first use with the preferred back buffer size.
        public GraphicsDevice GraphicsDevice
        {
            get
            {
                if (m_Device == null)
                {
                    m_Device = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
                }
                return m_Device;
            }
        }
    }
}
