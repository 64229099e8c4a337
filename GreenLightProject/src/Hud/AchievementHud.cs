/*
 * Shows achievement pop-ups and lays out achievement boxes. Update takes one pending achievement
 * at a time from Achievements and walks it through fade-in, sustain and fade-out timers. Draw
 * renders the HUD page with an alpha taken from the active timer. An unlocked achievement enables
 * the Activate group and plays a sound; any other enables the Progress group with a current/max
 * count. DrawAchievement is a separate routine that draws any achievement as a tinted box with
 * icon, title, description and progress in one of three modes and returns the size it used.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;
using LorvoTec.Hud;

namespace GreenLightProject.Hud
{
    public class AchievementHud
    {
        /// <summary>
        /// Chooses which parts DrawAchievement lays out and where it places them.
        /// </summary>
        public enum DrawMode
        {
            Title,
            Full,
            Progress
        }

        /// <summary>
        /// Achievement currently on screen; null while idle, which makes Draw do nothing.
        /// </summary>
        private Achievement m_Current;

        HudPage m_Page;

        /// <summary>
        /// Only one of the two groups is enabled at a time, depending on whether the popped
        /// achievement is ticked.
        /// </summary>
        HudGroupUtil m_ActivateUtil;
        HudGroupUtil m_ProgressUtil;

        /// <summary>
        /// Holds two icons side by side; DrawAchievement uses the left half for ticked achievements
        /// and the right half otherwise.
        /// </summary>
        Texture2D m_Icon;
        /// <summary>
        /// Stretched over each box and tinted to form its background.
        /// </summary>
        Texture2D m_GrayTexture;

        enum State
        {
            FadeIn,
            FadeOut,
            Sustain,
            None
        };

        State m_State;

        Timer m_StateTimer;

        /// <summary>
        /// Durations handed to Timer, in the same units as Update's time step; one pop-up runs 0.5
        /// + 3.0 + 1.0 = 4.5.
        /// </summary>
        private float m_TimeFadeIn;
        private float m_TimeFadeOut;
        private float m_TimeSustain;

        public AchievementHud()
        {
            // Placeholder only; a new timer is created before each state that reads it.
            m_StateTimer = new Timer(1.0f);
            m_State = State.None;

            m_TimeFadeIn = 0.5f;
            m_TimeFadeOut = 1.0f;
            m_TimeSustain = 3.0f;

            m_Icon = TextureManager.GetInstance().Texture("Textures\\achievements");

            m_GrayTexture = TextureManager.GetInstance().Texture("Textures\\panel_base");

            PropertyDoc pageDoc = PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\AchievementHudLayout");

            m_Page = HudPage.LoadFromDoc(pageDoc);

            m_ActivateUtil = new HudGroupUtil(m_Page, "Activate", "Name");
            m_ProgressUtil = new HudGroupUtil(m_Page, "Progress", "Name_progress");

            // Both groups stay hidden until a pending achievement is popped.
            m_ActivateUtil.Enabled = false;
            m_ProgressUtil.Enabled = false;
        }

        private void SetupActivate()
        {
            m_ActivateUtil.Enabled = true;
            m_ProgressUtil.Enabled = false;

            m_ActivateUtil.Text = m_Current.Name;
        }

        private void SetupProgress()
        {
            m_ActivateUtil.Enabled = false;
            m_ProgressUtil.Enabled = true;

            m_ProgressUtil.Text = m_Current.Name;
            HudText progressText = (HudText)m_ProgressUtil.GetItem("Progress");
            StringFormat progressFormat = progressText.GetFormat();

            // The format is rebuilt from scratch each time, e.g. progress 3 of 10 gives the parts
            // 3, "/", 10.
            progressFormat.Reset();
            progressFormat.AddFormatInt(m_Current.Progress);
            progressFormat.AddFormatString("/");
            progressFormat.AddFormatInt(m_Current.ProgressMax);
        }

        public void Update(float fTime)
        {
            // The timer is advanced before the switch, so a timer created below starts counting on
            // the next Update.
            m_StateTimer.Update(fTime);

            switch (m_State)
            {
                case State.None:
                    // At most one achievement is popped per idle frame; after fade-out the state
                    // returns to None and the next pending one is taken on a later frame.
                    Achievement ach = Achievements.GetInstance().PopPending();
                    if (ach != null)
                    {
                        m_Current = ach;
                        m_State = State.FadeIn;
                        m_StateTimer = new Timer(m_TimeFadeIn);

                        if (ach.Tick)
                        {
                            AudioManager.GetInstance().PlayFX("AchUnlock");
                            SetupActivate();
                        }
                        else
                        {
                            SetupProgress();
                        }
                    }
                    break;
                case State.FadeIn:
                    if (m_StateTimer.IsFinished())
                    {
                        m_State = State.Sustain;
                        m_StateTimer = new Timer(m_TimeSustain);
                    }
                    break;
                case State.Sustain:
                    if (m_StateTimer.IsFinished())
                    {
                        m_State = State.FadeOut;
                        m_StateTimer = new Timer(m_TimeFadeOut);
                    }
                    break;
                case State.FadeOut:
                    if (m_StateTimer.IsFinished())
                    {
                        m_State = State.None;
                        // Clearing the current achievement is what stops Draw from rendering the
                        // page.
                        m_Current = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// Scale multiplies every size; the returned vector is the box width and height so callers
        /// can place entries one after another.
        /// </summary>
        public Vector2 DrawAchievement(
            SpriteBatch Batch, 
            Vector2 Position, 
            Achievement Ach, 
            float Alpha, 
            DrawMode Mode,
            float Scale)
        {
            string text = Ach.Name;

            Color boxColour;
            Color textColour;

            // Half the texture width, because it holds two icons.
            float iconWidth = m_Icon.Width * 0.5f * Scale;
            float iconHeight = m_Icon.Height*Scale;
            float iconOffset = 0;

            // Ticked entries get a green box and white text, others a red box and pink text with
            // the icon source shifted to the right half; boxes are drawn at half the given alpha.
            if (Ach.Tick)
            {
                boxColour = new Color(0.3f, 0.7f, 0.3f, Alpha * 0.5f);                
                textColour = new Color(1,1,1,Alpha);
            }
            else
            {
                boxColour = new Color(1.0f, 0.3f, 0.3f, Alpha * 0.5f);
                textColour = new Color(1.0f, 0.8f, 0.8f, Alpha);
                iconOffset = m_Icon.Width / 2;
            }

            SpriteFont titleFont = FontManager.GetInstance().Font(FontEnum.TrebuchetMS14);

            Vector2 textSize = titleFont.MeasureString(text);
            textSize = textSize * Scale;

            SpriteFont descFont = FontManager.GetInstance().Font(FontEnum.TrebuchetMS12);
            Vector2 descSize = Vector2.Zero;
            string progressText = "";

            if (Ach.HasProgress)
            {
                // Spaced "current / max" form, measured so Full mode can right-align it.
                progressText = Ach.Progress.ToString() + " / " + Ach.ProgressMax.ToString();
                descSize = descFont.MeasureString(progressText);
                descSize = descSize * Scale;
            }

            //  Locations of the left/right boxes
            Vector2 iconPos = new Vector2(0, 0);
            Vector2 titlePos = new Vector2(0, 0);
            Vector2 descPos = new Vector2(0, 0);
            Vector2 progressPos = new Vector2(0, 0);

            float rectWidth = 680 * Scale;
            float rectBorder = 32 * Scale;

            bool drawIcon = false;
            bool drawTitle = false;
            bool drawDescription = false;
            bool drawProgress = false;

            switch (Mode)
            {
                // Centres icon plus title on Position. E.g. Scale 1, icon half-width 64 and title
                // 200 wide give 264, a box of 296, icon at X-132 and title at X-68, so the pair
                // spans X-132 to X+132.
                case DrawMode.Title:
                    textSize.X += iconWidth;
                    rectWidth = textSize.X + rectBorder;
                    textSize = textSize * 0.5f;
                    iconPos = new Vector2(Position.X - textSize.X, Position.Y - (iconHeight*0.5f));
                    textSize.X -= iconWidth;
                    titlePos = Position - textSize;
                    descPos = titlePos;
                    progressPos = new Vector2(Position.X + iconWidth, Position.Y);

                    drawIcon = true;
                    drawTitle = true;
                    break;

                // Icon at the left, title just above the centre line, description on it, and
                // progress right-aligned 16 pixels inside the 680-wide box.
                case DrawMode.Full:
                    //  Left
                    iconPos =  new Vector2(Position.X, Position.Y - (iconHeight * 0.5f));
                    titlePos = new Vector2(Position.X + iconWidth, Position.Y - (textSize.Y * 0.8f));
                    descPos = new Vector2(Position.X + iconWidth, Position.Y);

                    //  Right
                    rectWidth = 680 * Scale;
                    progressPos = new Vector2(Position.X + rectWidth - 16 - descSize.X,
                        Position.Y - (textSize.Y * 0.8f));

                    drawIcon = true;
                    drawTitle = true;
                    drawDescription = true;
                    drawProgress = true;
                    break;

                // No icon is drawn, but iconPos still anchors the box; title and progress stack 16
                // units right of Position, and the width fits the wider of the two plus the
                // border.
                case DrawMode.Progress:
                    float progIconWidth = 16 * Scale;
                    iconPos = new Vector2(Position.X, Position.Y - (iconHeight * 0.5f));
                    titlePos = new Vector2(Position.X + progIconWidth, Position.Y - (textSize.Y * 0.8f));
                    progressPos = new Vector2(Position.X + progIconWidth, Position.Y);

                    rectWidth = MathHelper.Max(textSize.X, descSize.X) + rectBorder;

                    drawTitle = true;
                    drawProgress=true;

                    break;
            }

            //  Draw background box
            Rectangle boxRect = new Rectangle(0, 0, m_GrayTexture.Width, m_GrayTexture.Height);
            Rectangle destRect = new Rectangle((int)iconPos.X, (int)iconPos.Y, (int)rectWidth, (int)iconHeight);
                Batch.Draw(
                    m_GrayTexture,
                    destRect,
                    boxRect,
                    boxColour);

            if (drawDescription)
            {
                Batch.DrawString(
                    descFont,
                    Ach.Description,
                    descPos,
                    textColour,
                    0.0f,
                    new Vector2(0,0),
                    Scale,
                    SpriteEffects.None,
                    1);
            }

            // Progress text is drawn only when the achievement has progress, since progressText is
            // empty otherwise.
            if (drawProgress && Ach.HasProgress)
            {
                Batch.DrawString(
                    descFont,
                    progressText,
                    progressPos,
                    textColour,
                    0.0f,
                    new Vector2(0, 0),
                    Scale,
                    SpriteEffects.None,
                    0);
            }


            if (drawIcon)
            {
                // Picks the half of the icon texture chosen by iconOffset.
                Rectangle iconRect = new Rectangle((int)iconOffset, 0, m_Icon.Width/2, m_Icon.Height);

                Batch.Draw(
                                m_Icon,
                                iconPos,
                                iconRect,
                                new Color(1, 1, 1, Alpha),
                                0,
                                new Vector2(0, 0),
                                Scale,
                                SpriteEffects.None,
                                0
                                );
            }

            if (drawTitle)
            {
                Batch.DrawString(
                    titleFont,
                    text,
                    titlePos,
                    textColour,
                    0.0f,
                    new Vector2(0, 0),
                    Scale,
                    SpriteEffects.None,
                    0);

            }

            return new Vector2(rectWidth, iconHeight);
        }

        public void Draw(SpriteBatch Batch)
        {
            if(m_Current==null)
            {
                return;
            }

            float alpha=1.0f;

            switch (m_State)
            {
                case State.FadeIn:
                    // Sustain keeps alpha at 1, fade-in ramps it up with timer progress and
                    // fade-out ramps it down.
                    alpha = m_StateTimer.Progress();
                    break;
                case State.FadeOut:
                    alpha = 1.0f - m_StateTimer.Progress();
                    break;
            }

            m_Page.Draw(Batch, alpha);
        }
    }
}
