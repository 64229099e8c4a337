using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! makes the render targets once and hands them out by RT
    public class RenderTargetManager
    {
        //! singleton
        static RenderTargetManager Inst;

        //! the targets, indexed by RT
        RenderTarget2D[] m_Targets;

        //! singleton
        public static RenderTargetManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new RenderTargetManager();
            }
            return Inst;
        }

        //! make every target: full size Width x Height, the half and quarter ones smaller
        public void Initialise(GraphicsDeviceManager Graphics, int Width, int Height)
        {
            m_Targets = new RenderTarget2D[Enum.GetValues(typeof(RT)).Length];
            foreach (RT Target in Enum.GetValues(typeof(RT)))
            {
                int Divisor = 1;
                if (Target == RT.HalfA || Target == RT.TARGET_RESET_SMALL)
                    Divisor = 2;
                if (Target == RT.QuarterA || Target == RT.QuarterB)
                    Divisor = 4;
                m_Targets[(int)Target] = new RenderTarget2D(Graphics.GraphicsDevice, Width / Divisor, Height / Divisor, 1, SurfaceFormat.Color);
            }
        }

        //! the target of that name
        public RenderTarget2D Target(RT Name)
        {
            return m_Targets[(int)Name];
        }
    }
}
