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

        internal SpriteFont(string name)
        {
            Name = name;
            LineSpacing = CellHeight;
            Spacing = 0.0f;
        }

        internal string Name { get; private set; }
        public int LineSpacing { get; set; }
        public float Spacing { get; set; }
        public char? DefaultCharacter { get; set; }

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
            float width = widest * CellWidth + Math.Max(0, widest - 1) * Spacing;
            return new Vector2(width, lines.Length * LineSpacing);
        }
    }
}
