// Stand-in for XNA Framework 3.1: SpriteFont (every character takes one fixed cell).
using System;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class SpriteFont
    {
        //! width of the cell of one character
        internal const float CellWidth = 10.0f;

        //! height of one line
        internal const int CellHeight = 20;

        internal SpriteFont()
        {
            LineSpacing = CellHeight;
        }

        public int LineSpacing { get; private set; }

        public Vector2 MeasureString(string text)
        {
            return Measure(text);
        }

        public Vector2 MeasureString(StringBuilder text)
        {
            return Measure(text.ToString());
        }

        //! widest line times the cell width, lines times the line spacing
        Vector2 Measure(string text)
        {
            if (text.Length == 0)
            {
                return new Vector2(0.0f, 0.0f);
            }
            string[] lines = text.Replace("\r", "").Split('\n');
            int widest = 0;
            foreach (string line in lines)
            {
                widest = Math.Max(widest, line.Length);
            }
            return new Vector2(widest * CellWidth, lines.Length * LineSpacing);
        }
    }
}
