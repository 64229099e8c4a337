/*
 * Shows floating score numbers and timed text messages on screen, reusing pooled item objects
 * instead of allocating new ones each time. AddItem and AddTextItem take objects from the pools
 * and add them to the live lists. Update advances their timers, moves score items toward their
 * attract points and queues finished ones, which ReleaseItems then returns to the pools. Draw
 * renders both lists each frame, fading items as their timers progress and recording the strongest
 * text alpha in m_TopAlpha.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using LorvoTec;

namespace GreenLightProject.GameGraph
{
    class SFItem
    {
        public bool WorldSpace;
        public bool Special;
        public bool Mult;
        public int Value;
        public Timer Time;
        public Vector3 Position;
        public Vector3 AttractPoint;
    }

    class SFTextItem
    {
        public string Text;
        public Vector2 Pos;
        public Vector2 Vel;
        public Timer Time;
    }

    class ScoreFeedback
    {
        /// <summary>
        /// Largest alpha of any text item drawn in the last Draw call; 0 when there were no text
        /// items.
        /// </summary>
        public float m_TopAlpha;
        private Camera m_Camera;

        private List<SFItem> m_Items;
        /// <summary>
        /// Finished items are collected here during Update and removed afterwards, because removing
        /// from m_Items inside its foreach would throw.
        /// </summary>
        private List<SFItem> m_RemoveItems;
        /// <summary>
        /// Free pool: starts with 32 objects and grows as released items are returned.
        /// </summary>
        private List<SFItem> m_AllocatedItems;

        private List<SFTextItem> m_TItems;
        private List<SFTextItem> m_RemoveTItems;
        private List<SFTextItem> m_AllocatedTItems;

        /// <summary>
        /// Default target for ordinary score items. It is copied into each item when the item is
        /// added, so moving it later does not redirect items already on screen.
        /// </summary>
        private Vector3 m_AttractPoint;
        
        private StringFormat m_Format;        

        public ScoreFeedback(Camera cam)
        {
			m_Camera = cam;
			m_Items = new List<SFItem>(64);
			m_AllocatedItems = new List<SFItem>(64);
			m_RemoveItems = new List<SFItem>(2);

            m_TItems = new List<SFTextItem>(64);
            m_AllocatedTItems = new List<SFTextItem>(64);
            m_RemoveTItems = new List<SFTextItem>(2);

			m_Format = new StringFormat();

            for (int i = 0; i < 32; i++)
            {
                m_AllocatedItems.Add(new SFItem());
                m_AllocatedTItems.Add(new SFTextItem());
            }
            m_AttractPoint = new Vector3(100, 100, 0);            
        }

        public void SetAttactPoint(Vector2 pos)
        {
            m_AttractPoint = new Vector3(pos.X, pos.Y, 0);
        }

        /// <summary>
        /// Pops from the end of the pool so no elements shift; when the pool is empty a new object
        /// is created instead.
        /// </summary>
        private SFItem AllocateItem()
        {
            if (m_AllocatedItems.Count > 0)
            {
                SFItem ret = m_AllocatedItems[m_AllocatedItems.Count - 1];
                m_AllocatedItems.RemoveAt(m_AllocatedItems.Count - 1);
                return ret;
            }
            return new SFItem();
        }

        private SFTextItem AllocateTItem()
        {
            if (m_AllocatedTItems.Count > 0)
            {
                SFTextItem ret = m_AllocatedTItems[m_AllocatedTItems.Count - 1];
                m_AllocatedTItems.RemoveAt(m_AllocatedTItems.Count - 1);
                return ret;
            }
            return new SFTextItem();
        }

        /// <summary>
        /// Returns each finished item to its pool and drops it from the live list, then clears the
        /// queue so that no item is released twice.
        /// </summary>
        private void ReleaseItems()
        {
            foreach (SFItem item in m_RemoveItems)
            {                
                m_AllocatedItems.Add(item);
                m_Items.Remove(item);
            }
            m_RemoveItems.Clear();

            foreach (SFTextItem item in m_RemoveTItems)
            {
                m_AllocatedTItems.Add(item);
                m_TItems.Remove(item);
            }
            m_RemoveTItems.Clear();            
        }

        public void AddItem(Vector3 Position, int value, bool Mult, bool WorldSpace, bool Special)
        {
            SFItem item = AllocateItem();
            item.Mult = Mult;
            item.Value = value;
            item.WorldSpace = false;
            item.Position = Position;
            item.Special = Special;

            // World positions are projected to clip space once, here; the item keeps WorldSpace
            // false, so Draw uses the stored position as is.
            if (WorldSpace)
            {
                Vector2 vClipPos = m_Camera.WorldToClip(item.Position);                
                item.Position = new Vector3(vClipPos.X, vClipPos.Y, 0);
            }

            // Special items get a 5 timer and rise. Example: a position of (200, 300) becomes
            // (200, 284), with an attract point of (200, 252). Ordinary items get a 2 timer and
            // drift toward the shared attract point.
            if (Special)
            {
                item.Time = new Timer(5.0f);
                item.Position = item.Position + new Vector3(0, -16, 0);
                item.AttractPoint = item.Position + new Vector3(0, -32, 0);
            }
            else
            {
                item.Time = new Timer(2.0f);
                item.AttractPoint = m_AttractPoint;
            }
            m_Items.Add(item);
        }

        public void AddTextItem(Vector2 Position, Vector2 Vel, string Text, float Time)
        {
            SFTextItem item = AllocateTItem();
            item.Pos = Position;
            item.Vel = Vel;
            item.Text = Text;
            item.Time = new Timer(Time);            
            m_TItems.Add(item);
        }
        
        public void Update(float fDeltaTime)
        {          
            foreach (SFItem item in m_Items)
            {
                item.Time.Update(fDeltaTime);
                
                Vector3 Dir = (item.AttractPoint - item.Position);
                
                // Squaring the progress keeps the item nearly still at first and speeds it up
                // later. Example: at progress 0.5 the factor is 0.25, so with Dir (-100, 0) and a
                // 0.02 step the item moves -0.5 in x.
                float timeProg = item.Time.Progress();
                timeProg *= timeProg;
                
                item.Position = item.Position + (timeProg * Dir * fDeltaTime);

                if (item.Time.IsFinished())
                {
                    m_RemoveItems.Add(item);
                }                
            }

            foreach (SFTextItem item in m_TItems)
            {
                item.Time.Update(fDeltaTime);
                if (item.Time.IsFinished())
                {
                    m_RemoveTItems.Add(item);
                }
            }
            // Releasing after both loops keeps the lists unchanged while they are being
            // enumerated.
            ReleaseItems();
        }

        public void Draw(SpriteBatch sink, float AlphaMult)
        {
            SpriteFont TimeFont = FontManager.GetInstance().Font(FontEnum.SFUI_Verdana14);
            SpriteFont MainFont = FontManager.GetInstance().Font(FontEnum.SFUI_TitleMedium);

            foreach (SFItem item in m_Items)
            {
                float timeProg = item.Time.Progress();
              
                // m_Format is one shared buffer that is rewritten for each item, so it is filled
                // again before every DrawString.
                if (item.Mult)
                {
                    m_Format.Format("x", item.Value); 
                }
                else
                {
                    m_Format.Reset();
                    m_Format.AddFormatInt(item.Value, -1);
                }

                Vector2 Position = new Vector2(0, 0);
                if (item.WorldSpace)
                {                   
                    Position = m_Camera.WorldToClip(item.Position);
                }
                else
                {                    
                    Position.X = item.Position.X;
                    Position.Y = item.Position.Y;
                }

                float flicker = 1.0f;

                SpriteFont ActiveFont;
                // Special items use the title font and flicker: elapsed time, clamped to 1, drives
                // a sine mapped into the range 0 to 1, so after the first second the flicker
                // factor stays at a fixed value.
                if (item.Special)
                {
                    ActiveFont = MainFont;
                    flicker = item.Time.TimeElapsed();
                    if (flicker > 1.0f)
                        flicker = 1.0f;
                    flicker = (float)Math.Sin(flicker * 50) * 0.5f + 0.5f; 
                }
                else
                {
                    ActiveFont = TimeFont;
                }

                // Alpha falls as the timer progresses and is scaled by the caller's AlphaMult and
                // by the flicker. Example: progress 0.25, AlphaMult 1 and flicker 1 give an alpha
                // of 0.75.
                Color ItemColour = new Color(1, 1, 1, ( 1- timeProg) * AlphaMult * flicker);
                Vector2 vCentreOffset = ActiveFont.MeasureString(m_Format.c_str());
                // Subtracting half the measured size centres the text on the position.
                sink.DrawString(ActiveFont, m_Format.c_str(), Position - (vCentreOffset * 0.5f), ItemColour);
            }

            m_TopAlpha = 0.0f;

            // Text items use the SFUI_Verdana16 font, which must already be registered with
            // FontManager.
            TimeFont = FontManager.GetInstance().Font(FontEnum.SFUI_Verdana16);
            foreach (SFTextItem item in m_TItems)
            {
                float timeProg = item.Time.Progress();
                float TimeAlpha = (1 - timeProg) * AlphaMult;
                if (TimeAlpha > m_TopAlpha)
                    m_TopAlpha = TimeAlpha;
                Color ItemColour = new Color(1, 1, 1, TimeAlpha);
                // Vel is an offset scaled by progress, not a per-second speed. Example: with Vel
                // (0, -40), the text is 20 above Pos at progress 0.5.
                Vector2 vPos = item.Pos + item.Vel * timeProg;
                Vector2 vCentreOffset = TimeFont.MeasureString(item.Text);
                                
                sink.DrawString(TimeFont, item.Text, vPos - (vCentreOffset * 0.5f), ItemColour);

            }
        }

    }

}
