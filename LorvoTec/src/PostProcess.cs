using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! full-screen passes from one render target into another, over one viewport of the screen
    public class PostProcess
    {
        //! how a pass blends into its target
        public SpriteBlendMode m_Blend;

        //! clear the target to black before a pass draws into it
        public bool m_Clear;

        //! device owner
        GraphicsDeviceManager m_Graphics;

        //! the part of the screen the passes cover
        Viewport m_Viewport;

        //! draws the quads
        SpriteBatch m_SpriteBatch;

        //! pass effects
        Effect m_RadialBlur;
        Effect m_Blur;
        Effect m_ColorAdjust;

        //! colour matrix ColorAdjust applies, rgb as a row times the matrix
        Matrix m_Correction;

        //! init: the passes cover Area of the screen
        public void Initialise(ContentManager Content, GraphicsDeviceManager Graphics, Viewport Area)
        {
            m_Graphics = Graphics;
            m_Viewport = Area;
            m_SpriteBatch = new SpriteBatch(Graphics.GraphicsDevice);
            m_RadialBlur = Content.Load<Effect>("Shaders\\RadialBlur");
            m_Blur = Content.Load<Effect>("Shaders\\Blur");
            m_ColorAdjust = Content.Load<Effect>("Shaders\\ColorAdjust");
            m_Blend = SpriteBlendMode.None;
            m_Correction = Matrix.Identity;
        }

        //! copy Source into Dest, tinted
        public void ImageCopy(RenderTarget2D Source, RenderTarget2D Dest, Color Tint)
        {
            Pass(Source, Dest, null, Tint);
        }

        //! blur Source into Dest along the rays from Origin (0..1 across the screen); Length
        //! scales the blur, Intensity the result
        public void RadialBlur(RenderTarget2D Source, RenderTarget2D Dest, float Length, float Intensity, Vector2 Origin)
        {
            m_RadialBlur.Parameters["Origin"].SetValue(Origin);
            m_RadialBlur.Parameters["Length"].SetValue(Length);
            m_RadialBlur.Parameters["Intensity"].SetValue(Intensity);
            Pass(Source, Dest, m_RadialBlur, Color.White);
        }

        //! blur Source in place, Width texels wide: across into Dest, then down back into Source
        public void Blur2(RenderTarget2D Source, RenderTarget2D Dest, float Width, float Intensity)
        {
            m_Blur.Parameters["Intensity"].SetValue(Intensity);
            m_Blur.Parameters["Offset"].SetValue(new Vector2(Width / Source.Width, 0.0f));
            Pass(Source, Dest, m_Blur, Color.White);
            m_Blur.Parameters["Offset"].SetValue(new Vector2(0.0f, Width / Dest.Height));
            Pass(Dest, Source, m_Blur, Color.White);
        }

        //! no colour correction
        public void ClearCorrection()
        {
            m_Correction = Matrix.Identity;
        }

        //! add a saturation step: 1 keeps the colours, 0 turns them to their grey luminance
        public void AddSaturation(float Saturation)
        {
            float r = (1.0f - Saturation) * 0.299f;
            float g = (1.0f - Saturation) * 0.587f;
            float b = (1.0f - Saturation) * 0.114f;
            m_Correction = m_Correction * new Matrix(r + Saturation, r, r, 0.0f,
                                                     g, g + Saturation, g, 0.0f,
                                                     b, b, b + Saturation, 0.0f,
                                                     0.0f, 0.0f, 0.0f, 1.0f);
        }

        //! copy Source into Dest through the colour correction
        public void ColorAdjust(RenderTarget2D Source, RenderTarget2D Dest)
        {
            m_ColorAdjust.Parameters["ColorMatrix"].SetValue(m_Correction);
            Pass(Source, Dest, m_ColorAdjust, Color.White);
        }

        //! draw Source into Dest over this post process's part of the screen, through Fx if any
        void Pass(RenderTarget2D Source, RenderTarget2D Dest, Effect Fx, Color Tint)
        {
            GraphicsDevice Device = m_Graphics.GraphicsDevice;
            Device.SetRenderTarget(0, Dest);
            Rectangle DestArea = Area(Dest);
            Viewport Port = Device.Viewport;
            Port.X = DestArea.X;
            Port.Y = DestArea.Y;
            Port.Width = DestArea.Width;
            Port.Height = DestArea.Height;
            Device.Viewport = Port;
            if (m_Clear)
                Device.Clear(Color.Black);

            m_SpriteBatch.Begin(m_Blend, SpriteSortMode.Immediate, SaveStateMode.None);
            if (Fx != null)
            {
                Fx.Begin();
                Fx.CurrentTechnique.Passes[0].Begin();
            }
            m_SpriteBatch.Draw(Source.GetTexture(), new Rectangle(0, 0, DestArea.Width, DestArea.Height), Area(Source), Tint);
            m_SpriteBatch.End();
            if (Fx != null)
            {
                Fx.CurrentTechnique.Passes[0].End();
                Fx.End();
            }
        }

        //! the part of a target this post process covers: its viewport, scaled from the screen
        //! to the target's size
        Rectangle Area(RenderTarget2D Target)
        {
            float ScaleX = (float)Target.Width / Camera.FullViewPort.Width;
            float ScaleY = (float)Target.Height / Camera.FullViewPort.Height;
            return new Rectangle((int)(m_Viewport.X * ScaleX), (int)(m_Viewport.Y * ScaleY),
                                 (int)(m_Viewport.Width * ScaleX), (int)(m_Viewport.Height * ScaleY));
        }
    }
}
