// Stand-in for XNA Framework 3.1: GraphicsDeviceManager (owns the plain GraphicsDevice).
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager : IGraphicsDeviceService
    {
        public static readonly int DefaultBackBufferWidth = 800;
        public static readonly int DefaultBackBufferHeight = 600;

        GraphicsDevice m_Device;

        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = DefaultBackBufferWidth;
            PreferredBackBufferHeight = DefaultBackBufferHeight;
            game.GraphicsDeviceManager = this;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }
        public bool PreferMultiSampling { get; set; }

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

        public void ApplyChanges()
        {
            if (m_Device != null)
            {
                m_Device.Reset(PreferredBackBufferWidth, PreferredBackBufferHeight);
            }
        }

        public void ToggleFullScreen()
        {
            IsFullScreen = !IsFullScreen;
        }
    }
}
