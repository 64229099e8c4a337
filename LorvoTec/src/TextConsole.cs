using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! an on-screen text console: the latest lines added, each shown for a while
    public class TextConsole
    {
        //! most lines kept
        const int MaxLines = 32;

        //! seconds a line stays
        const float LineTime = 10.0f;

        //! one line and the time it has left
        class ConsoleLine
        {
            public string Text;
            public float TimeLeft;
        }

        //! the lines, oldest first
        List<ConsoleLine> m_Lines = new List<ConsoleLine>();

        //! font to draw with
        SpriteFont m_Font;

        //! whether the console is drawn
        public bool Active;

        //! when set, lines do not age
        public bool IgnoreTime;

        //! set the font to draw with
        public void SetFont(SpriteFont Font)
        {
            m_Font = Font;
        }

        //! add a line, also written to the trace; the oldest goes when the console is full
        public void AddText(string Text)
        {
            System.Diagnostics.Trace.WriteLine(Text);
            // Loader threads add lines while the game thread updates and draws.
            lock (m_Lines)
            {
                ConsoleLine line = new ConsoleLine();
                line.Text = Text;
                line.TimeLeft = LineTime;
                m_Lines.Add(line);
                if (m_Lines.Count > MaxLines)
                {
                    m_Lines.RemoveAt(0);
                }
            }
        }

        //! age the lines and drop the ones whose time is up
        public void Update(float fDeltaTime)
        {
            if (IgnoreTime)
                return;
            lock (m_Lines)
            {
                foreach (ConsoleLine line in m_Lines)
                {
                    line.TimeLeft -= fDeltaTime;
                }
                m_Lines.RemoveAll(line => line.TimeLeft <= 0.0f);
            }
        }

        //! draw the lines top-left, oldest first, when active
        public void Draw(SpriteBatch Batch)
        {
            if (!Active)
                return;
            lock (m_Lines)
            {
                Vector2 pos = new Vector2(64.0f, 48.0f);
                foreach (ConsoleLine line in m_Lines)
                {
                    Batch.DrawString(m_Font, line.Text, pos, Color.White);
                    pos.Y += m_Font.LineSpacing;
                }
            }
        }
    }
}
