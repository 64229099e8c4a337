/*
 * Draws rectangular panels from three textures. A corner piece is placed at all four corners by
 * flipping, a side strip is stretched along each edge by rotating and flipping, and a base texture
 * fills the interior, all through one custom effect pass. Panel holds a position, size and colour
 * and draws through a shared scheme, and TextPanel sizes and centres itself around a measured
 * string. SetTextures must be called on the scheme before any panel is drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;

namespace GreenLightProject.Hud
{
    class PanelScheme
    {
        /// <summary>
        /// Texture sizes and full-texture source rectangles are cached in SetTextures, so drawing
        /// does not query the textures each frame.
        /// </summary>
        private Vector2 m_CornerSize;
        private Rectangle m_CornerRectangle;
        private Texture2D m_Corner;

        private Vector2 m_SideSize;
        private Rectangle m_SideRectangle;
        private Texture2D m_Side;

        private Texture2D m_Base;
        private Rectangle m_BaseRectangle;

        private Microsoft.Xna.Framework.Graphics.Effect m_Effect;

        /// <summary>
        /// The corner texture is drawn as the top-left corner and the side texture as the top edge;
        /// the other corners and edges are derived from them.
        /// </summary>
        public void SetTextures(Texture2D Base, Texture2D cr, Texture2D sd, Effect fx)
        {
            m_Effect = fx;

            m_Base = Base;
            m_BaseRectangle = new Rectangle(0, 0, Base.Width, Base.Height);

            m_Corner = cr;
            m_CornerSize = new Vector2(cr.Width, cr.Height);
            m_CornerRectangle = new Rectangle(0, 0, cr.Width, cr.Height);

            m_Side = sd;
            m_SideSize = new Vector2(sd.Width, sd.Height);
            m_SideRectangle = new Rectangle(0, 0, sd.Width, sd.Height);
        }

        /// <summary>
        /// The caller's batch must already be begun. It is restarted in Immediate mode so that the
        /// effect pass set up below applies to these sprites, and it is begun again with default
        /// settings at the end so the caller can keep drawing.
        /// </summary>
        public void DrawPanel(SpriteBatch batch, Vector2 Position, Vector2 Size, Color Col)
        {
            batch.End();
            batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            // for special trea
            m_Effect.Begin();
            // Only the first pass of the current technique is used, and it stays active for every
            // sprite drawn until End below.
            m_Effect.CurrentTechnique.Passes[0].Begin();

            Vector2 l_Start;
            Vector2 l_End;
            Rectangle l_Target;
            // Top edge: it runs from the end of the left corner to the start of the right one and
            // is one side-texture height tall. For a 200-wide panel with 16-pixel corners it spans
            // 168 pixels.
            l_Start = Position;
            l_Start.X += m_CornerSize.X;
            l_End = Position;
            l_End.X += Size.X - m_CornerSize.X;
            l_End.Y += m_SideSize.Y;
            // Rectangle takes integers, so fractional positions and sizes are truncated.
            l_Target = new Rectangle((int)l_Start.X, (int)l_Start.Y, (int)(l_End.X - l_Start.X), (int)(l_End.Y - l_Start.Y));
            batch.Draw(m_Side, l_Target, m_SideRectangle, Col);

            l_Start = Position;
            l_Start.Y += Size.Y - m_SideSize.Y;
            l_End = Position;
            l_End.X += Size.Y - m_CornerSize.Y * 2;
            l_End.Y = l_Start.Y + m_SideSize.Y;
            l_Target = new Rectangle((int)l_Start.X, (int)l_Start.Y, (int)(l_End.X - l_Start.X), (int)(l_End.Y - l_Start.Y));
            // Left edge: the side strip is rotated a quarter turn about the target's top-left, so
            // the rectangle's width becomes its vertical length, Size.Y minus two corner heights.
            batch.Draw(m_Side, l_Target, m_SideRectangle, Col, -(float)Math.PI * 0.5f, new Vector2(0, 0), SpriteEffects.None, 0); 

            l_Start = Position;
            l_Start.X += m_CornerSize.X;
            l_Start.Y += Size.Y - m_SideSize.Y;
            l_End = Position;
            l_End.Y += Size.Y;
            l_End.X += Size.X - m_CornerSize.X;
            l_Target = new Rectangle((int)l_Start.X, (int)l_Start.Y, (int)(l_End.X - l_Start.X), (int)(l_End.Y - l_Start.Y));
            // Bottom edge: the same span as the top, flipped vertically.
            batch.Draw(m_Side, l_Target, m_SideRectangle, Col, 0, new Vector2(0, 0), SpriteEffects.FlipVertically, 0);

            l_Start = Position;
            l_Start.X += Size.X - m_CornerSize.X;
            l_Start.Y += Size.Y - m_SideSize.Y;
            l_End = Position;
            l_End.X = l_Start.X + Size.Y - (m_CornerSize.Y * 2);
            l_End.Y = l_Start.Y + m_SideSize.Y;
            l_Target = new Rectangle((int)l_Start.X, (int)l_Start.Y, (int)(l_End.X - l_Start.X), (int)(l_End.Y - l_Start.Y));
            // Right edge: rotated like the left edge and flipped vertically to mirror it.
            batch.Draw(m_Side, l_Target, m_SideRectangle, Col, -(float)Math.PI * 0.5f, new Vector2(0, 0), SpriteEffects.FlipVertically, 0);

            l_Start = Position;
            l_End = Position + m_CornerSize;
            l_Target = new Rectangle((int)l_Start.X, (int)l_Start.Y, (int)(l_End.X - l_Start.X), (int)(l_End.Y - l_Start.Y));
            // Corners are drawn in the order top-left, top-right, bottom-right, bottom-left, each
            // the same texture mirrored to face its corner.
            batch.Draw(m_Corner, l_Target, m_CornerRectangle, Col);

            l_Start = Position;
            l_Start.X += Size.X - m_CornerSize.X;
            l_End = l_Start + m_CornerSize;
            l_Target = new Rectangle((int)l_Start.X, (int)l_Start.Y, (int)(l_End.X - l_Start.X), (int)(l_End.Y - l_Start.Y));
            batch.Draw(m_Corner, l_Target, m_CornerRectangle, Col, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);

            l_Start = Position + Size - m_CornerSize;
            l_End = l_Start + m_CornerSize;
            l_Target = new Rectangle((int)l_Start.X, (int)l_Start.Y, (int)(l_End.X - l_Start.X), (int)(l_End.Y - l_Start.Y));
            batch.Draw(m_Corner, l_Target, m_CornerRectangle, Col, 0, new Vector2(0, 0), SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally, 0);

            l_Start = Position;
            l_Start.Y += Size.Y - m_CornerSize.Y;
            l_End = l_Start + m_CornerSize;
            l_Target = new Rectangle((int)l_Start.X, (int)l_Start.Y, (int)(l_End.X - l_Start.X), (int)(l_End.Y - l_Start.Y));
            batch.Draw(m_Corner, l_Target, m_CornerRectangle, Col, 0, new Vector2(0, 0), SpriteEffects.FlipVertically, 0);

            l_Start = Position + m_CornerSize;
            l_End = Position + Size - m_CornerSize;
            l_Target = new Rectangle((int)l_Start.X, (int)l_Start.Y, (int)(l_End.X - l_Start.X), (int)(l_End.Y - l_Start.Y));
            // Interior: it fills the space inside the corner insets on all sides. A panel smaller
            // than two corners in either direction gives a negative width or height here.
            batch.Draw(m_Base, l_Target, m_BaseRectangle, Col);

            m_Effect.CurrentTechnique.Passes[0].End();
            m_Effect.End();

            batch.End();
            batch.Begin();
        }
    }

    class Panel
    {
        private PanelScheme m_Scheme;
        private Color m_BgColor;

        private Vector2 m_Position;
        private Vector2 m_Size;

        /// <summary>
        /// These defaults apply until the owner sets Position, Size and BgColor.
        /// </summary>
        public Panel()
        {
            m_BgColor = new Color(64, 128, 64, 255);
            m_Position = new Vector2(100, 100);
            m_Size = new Vector2(200, 200);
        }

        public void SetScheme(PanelScheme sch)
        {
            m_Scheme = sch;
        }

        public Vector2 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public Vector2 Size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public Color BgColor
        {
            get { return m_BgColor; }
            set { m_BgColor = value; }
        }

        public virtual void Update(float fDetltaTime)
        {
        }

        /// <summary>
        /// Without a scheme nothing is drawn; subclasses draw on top after calling this.
        /// </summary>
        public virtual void Draw(SpriteBatch batch)
        {
            if (m_Scheme != null)
            {
                m_Scheme.DrawPanel(batch, m_Position, m_Size, m_BgColor);
            }
        }
    }

    /// <summary>
    /// Panel sized to its text plus padding and centred on a reference point.
    /// </summary>
    class TextPanel : Panel
    {
        /// <summary>
        /// A new state takes effect only at the next SetText or SetPad, since SetState does not
        /// resize.
        /// </summary>
        private TextPanelEnum m_State = TextPanelEnum.ShrinkToFit;

        private SpriteFont m_Font;
        private Color m_TextColor = Color.White;
        private string m_Text;

        private Vector2 m_ReferencePos;
        private Vector2 m_Pad;

        public Color TextColor
        {
            get { return m_TextColor; }
            set { m_TextColor = value; }
        }

        public void SetText(string Text)
        {
            m_Text = Text;
            Resize();
        }

        public void SetState(TextPanelEnum State)
        {
            m_State = State;
        }

        private void Resize()
        {
            // The text size plus padding is the size the panel needs.
            Vector2 l_Size = m_Font.MeasureString(m_Text) + m_Pad;
            switch (m_State)
            {
                case TextPanelEnum.ShrinkToFit:
                    {
                        Size = l_Size;
                    }
                    break;
                case TextPanelEnum.ShrinkToFitHeight:
                    {
                        Vector2 l_NewSize = Size;
                        l_NewSize.Y = l_Size.Y;
                        // Keeps the current width and recomputes the horizontal padding as width
                        // minus text width, so the text stays centred. Width 300 with text 100
                        // wide gives pad 200, and the text is drawn 100 in from the left.
                        m_Pad.X = l_NewSize.X - (l_Size.X - m_Pad.X);
                        Size = l_NewSize;
                    }
                    break;
                default:
                    break;
            }
            // Recentres on the reference point after every resize; other states leave Size
            // unchanged.
            Position = m_ReferencePos - Size * 0.5f;
        }

        // construct out of parameters
        public TextPanel(PanelScheme scheme, string Text, Vector2 pos)
        {
            // The font and padding must be set before SetText, which measures the text with them.
            m_Font = FontManager.GetInstance().Font(FontEnum.DEBUG);
            m_Pad = new Vector2(40, 40);
            m_ReferencePos = pos;
            SetScheme(scheme);
            SetText(Text);
        }

        public void SetPad(Vector2 pad)
        {
            m_Pad = pad;
            Resize();
        }

        public override void Draw(SpriteBatch batch)
        {
            base.Draw(batch);
            // Half the padding on each side places the text inside the panel.
            batch.DrawString(m_Font, m_Text, (Position + (m_Pad * 0.5f)), m_TextColor);
        }
    }
}
