// Stand-in for XNA Framework 3.1: SpriteBatch (draws nothing; keeps the strings of the current frame as they show).
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch
    {
        //! strings drawn since the frame began, in drawing order; the Game prints them while it runs
        static readonly List<string> s_FrameStrings = new List<string>();
        static readonly object s_Lock = new object();

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        public void Dispose()
        {
        }

        internal static void BeginFrame()
        {
            lock (s_Lock)
            {
                s_FrameStrings.Clear();
            }
        }

        internal static List<string> FrameStrings
        {
            get
            {
                lock (s_Lock)
                {
                    return new List<string>(s_FrameStrings);
                }
            }
        }

        /// <summary>
        /// No Begin and End pairing is checked here, unlike XNA, which throws
        /// InvalidOperationException when Draw or End comes without Begin, or when Begin comes
        /// twice.
        /// </summary>
        public void Begin()
        {
        }

        public void Begin(SpriteBlendMode blendMode)
        {
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void End()
        {
        }

        /// <summary>
        /// The texture is drawn nowhere, and a null texture is not refused here, unlike XNA, which
        /// throws.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            Keep(text, color);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Keep(text, color);
        }

        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color)
        {
            Keep(text.ToString(), color);
        }

        //! one drawn fully transparent is not seen; one under three quarters of full alpha is dimmed, in brackets
        static void Keep(string text, Color color)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (color.A == 0)
            {
                return;
            }
            lock (s_Lock)
            {
                s_FrameStrings.Add(color.A * 4 < 255 * 3 && text.Length > 0 ? "[" + text + "]" : text);
            }
        }
    }
}
