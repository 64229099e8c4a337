/*
 * Draws the game-over overlay: a darkened panel, a "GAME OVER" title and up to four report lines
 * for score, cars spawned, ambulance successes and time played. m_State starts at Enter, the
 * enum's zero value. In Enter the overlay fades in over the 2-second state timer, then it switches
 * to Sustain. In Sustain, A on the master pad pops this screen and pushes the high-score state the
 * caller supplied in m_HiScoreState, along with m_MyEntry and m_HiScoreTableName. A separate sound
 * timer plays one tick per period while m_CountSound is set.
 */
using System;
using System.Collections.Generic;
using LorvoTec;
using LorvoTec.Hud;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace GreenLightProject.GameStates
{
    enum StateOverEnum
    {
        Enter,
        Sustain,
        Leaving
    }

    class GameStateGameOver : GameStateBase
    {
        SpriteBatch m_SpriteBatch;
        Texture2D m_Base;
        Timer m_StateTimer, m_SoundTimer;
        GreenLightProject.GameGraph.ScoreCard m_Score;
        int m_FinalScore;
        /// <summary>
        /// m_MyEntry, m_HiScoreTableName and m_HiScoreState must be set by the caller before A is
        /// pressed in Sustain; a null m_HiScoreState throws when its fields are assigned.
        /// </summary>
        public HighScoreTableEntry m_MyEntry;
        public string m_HiScoreTableName;
        public GameStateHiScores m_HiScoreState;
        /// <summary>
        /// How many report lines Draw shows, from 0 to 4; a value above 4 would index past
        /// m_ReportItems.
        /// </summary>
        int m_ReportUpdateCount;
        bool m_CountSound;
        
        StateOverEnum m_State;
        List<ReportItem> m_ReportItems;

        StringFormat m_Format;

        public GameStateGameOver()
            : base()
        {
            m_StateTimer = new Timer(2.0f);
            m_SoundTimer = new Timer(0.2f);
            m_Score = null;
            m_HiScoreTableName = "Single";
            m_MyEntry = null;
            m_CountSound = false;
            m_Format = new StringFormat();

            m_ReportItems = new List<ReportItem>();

            m_ReportItems.Add(new ReportItem("Score", 0));
            // Advance multiplies the line height after each line. The score line uses 2.0 because
            // it is drawn in the double-size font.
            m_ReportItems[0].Advance = 2.0f;
            m_ReportItems.Add(new ReportItem("Cars Spawned", 0));
            m_ReportItems.Add(new ReportItem("Ambulance Success ", 0));
            m_ReportItems.Add(new ReportItem("Time Played", 0));
           
            m_ReportUpdateCount = 0;

        }

        /// <summary>
        /// Copies the score at call time into m_FinalScore, so later changes to the card's Score
        /// are not seen there.
        /// </summary>
        public void SetScore(GreenLightProject.GameGraph.ScoreCard crd)
        {
            m_Score = crd;
            m_FinalScore = m_Score.Score;
        }

        protected override void DoInit()
        {
            m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);
            m_Base = m_Content.Load<Texture2D>("Textures\\panel_base");
            AudioManager.GetInstance().StartMusic("Endtro");
            base.DoInit();
        }

        void StateEnter()
        {
            m_State = StateOverEnum.Enter;
            m_StateTimer = new Timer(2.0f);
            
        }

        void StateSustain()
        {
            m_State = StateOverEnum.Sustain;

            foreach (SignedInGamer g in SignedInGamer.SignedInGamers)
            {
                String s1 = g.Gamertag;
            }
        }

        public override void Update(float fDeltaTime)
        {
            m_StateTimer.Update(fDeltaTime);
            m_SoundTimer.Update(fDeltaTime);

            // The first period is 0.2 s and every later period is 0.05 s. Several requests within
            // one period play a single tick.
            if (m_SoundTimer.IsFinished())
            {
                if (m_CountSound == true)
                {
                    m_CountSound = false;
                    AudioManager.GetInstance().PlayFX("ActionSel");
                }
                m_SoundTimer = new Timer(0.05f);
            }
            switch (m_State)
            {
                case StateOverEnum.Enter:
                    {
                        if (m_StateTimer.IsFinished())
                            StateSustain();
                    }
                    break;
            }
            // A is ignored during Enter, so the screen cannot be skipped before the fade finishes.
            if ((InputManager.GetInstance().DirectPadStateMaster().JustPressed(Buttons.A) == true) &&
                (m_State == StateOverEnum.Sustain))
            {
                GameStateStackRequest Request;

                Request.State = null;
                Request.Action = GameStateAction.Pop;
                GameStateStack.GetInstance().AddCommand(Request);

                GameStateHiScores HiScoreState = m_HiScoreState;
                // The ended game set the entry and made the scores screen (table, stats).
                HiScoreState.m_CurrentEntry = m_MyEntry;
                HiScoreState.m_CurrentTableName = m_HiScoreTableName;
                Request.State = HiScoreState;
                Request.Action = GameStateAction.Push;
                GameStateStack.GetInstance().AddCommand(Request);

            }
            base.Update(fDeltaTime);
        }

        public override void Draw()
        {
            // A fixed 1280x720 rectangle: the panel covers that area whatever the actual back
            // buffer size.
            Rectangle Viewport = new Rectangle(0, 0, 1280, 720);
            Rectangle TextSrc = new Rectangle(0, 0, m_Base.Width, m_Base.Height);
            float FadeVal = 1.0f;

            switch (m_State)
            {
                case StateOverEnum.Enter:
                    FadeVal = m_StateTimer.Progress();
                    // FadeVal = 0.5 + 0.5 × progress. A progress of 0.5 gives 0.75, so the panel
                    // is drawn at alpha 0.525 and the title at 0.75. Outside Enter it stays at
                    // 1.0.
                    FadeVal = 0.5f + (FadeVal * 0.5f);
                    break;

            }

            m_SpriteBatch.Begin();
            m_SpriteBatch.Draw(m_Base, Viewport, TextSrc, new Color(0.2f, 0.2f, 0.2f, FadeVal * 0.7f));

            SpriteFont TextFont = FontManager.GetInstance().Font(FontEnum.DealerPlateMedium);

            const string MsgGameOver = "GAME OVER";
            Vector2 Dimensions = TextFont.MeasureString(MsgGameOver);
            Vector2 MsgLocation = new Vector2(640.0f, 260.0f) - (Dimensions * 0.5f);

            m_SpriteBatch.DrawString(TextFont, MsgGameOver, MsgLocation, new Color(1.0f, 0.2f, 0.2f, FadeVal));

            SpriteFont ReportBaseFont = FontManager.GetInstance().Font(FontEnum.QuantumMedium);
            SpriteFont ReportFont2X = FontManager.GetInstance().Font(FontEnum.QuantumMedium2x);

            TextFont = ReportBaseFont;

            Color TextColour = new Color(1.0f, 0.2f, 0.2f, 1.0f);
            // This string is only measured and never drawn. Its width sets the report column:
            // labels are left-aligned at its left edge and values are right-aligned to its right
            // edge. Its height sets the line spacing.
            String MyString = "SCORE TABLE GOES HERE THIS WIDE";
            Dimensions = TextFont.MeasureString(MyString);
            MsgLocation = new Vector2(640.0f, 360.0f) - (Dimensions * 0.5f);
            // Snapped to whole pixels; LinePos.X gets the same treatment for each value.
            MsgLocation.X = (int)(MsgLocation.X);

            int LineIndex = 0;

            for (LineIndex = 0; LineIndex < m_ReportUpdateCount; LineIndex++)
            {
                m_Format.Reset();

                TextFont = ReportBaseFont;
                switch(LineIndex)
                {
                    case 0:
                        m_Format.AddFormatInt((int)(m_ReportItems[LineIndex].Value), 8);
                        TextFont = ReportFont2X;
                        break;

                    case 1:
                        m_Format.AddFormatInt((int)(m_ReportItems[LineIndex].Value), -1);
                        break;

                    case 2:
                        m_Format.AddFormatInt((int)(m_ReportItems[LineIndex].Value), -1);
                        break;

                    case 3:
                        m_Format.AddFormatTime(m_ReportItems[LineIndex].Value, true);
                        break;
                }

                Vector2 LinePos = MsgLocation;
                Vector2 ValueSize = TextFont.MeasureString(m_Format.c_str());
 
                m_SpriteBatch.DrawString(TextFont, m_ReportItems[LineIndex].Name, LinePos, TextColour);
                // Right-aligns the value: with a 400 px template and a 60 px value, the value
                // starts 340 px right of its label.
                LinePos.X += (Dimensions.X - ValueSize.X);
                LinePos.X = (int)(LinePos.X);
 
                m_SpriteBatch.DrawString(TextFont, m_Format.c_str(), LinePos, TextColour);

                // Moves down by the template height times Advance, so the line after the score
                // drops two lines' worth.
                MsgLocation.Y += (Dimensions.Y * m_ReportItems[LineIndex].Advance);
            }



            m_SpriteBatch.End();

            base.Draw();
        }
    }

}
