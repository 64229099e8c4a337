/*
 * Runs the title screen. It loads the start-screen HUD page, cycles a message bar through random
 * global high-score messages with fade timing, and leaves for the main menu as soon as any input
 * is active. It also keeps a queue of title signs with fade-in, sustain and fade-out phases,
 * stepped by helpers that start a timer for each phase. The constructor has no signs loaded, so it
 * waits in Sustain with a very long timer. Entering the menu clears the state stack down to its
 * root and pushes a new menu state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorvoTec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using LorvoTec.Hud;

namespace GreenLightProject.GameStates
{
    /// <summary>
    /// One title sign: its text, font choice, position and fade timings. Because it is a struct,
    /// fields stay zero or null unless Init is called first.
    /// </summary>
    struct TitleSignEntry
    {
        public bool BigFont;
        public string Title;
        public Vector2 Pos;
        public Vector2 CamOffset;

        public float InTime;
        public float SustainTime;
        public float OutTime;
        public bool Keep;

        public void Init()
        {
            BigFont = false;
            Pos = new Vector2(640, 360);
            CamOffset = new Vector2(0, 0);
            InTime = 1.0f;
            OutTime = 1.0f;
            SustainTime = 2.0f;
            Keep = false;
        }

        /// <summary>
        /// Overwrites only the fields whose child exists, so call Init first to get defaults.
        /// </summary>
        public void Load(LorvoTec.PropertyNode Parent)
        {
            PropertyNode l_Node = Parent.FindChildByName("Title");
            if (l_Node != null)
            {
                Title = l_Node.GetString();
                // A '#' in the data marks a line break.
                Title = Title.Replace('#', '\n');
            }
            l_Node = Parent.FindChildByName("BigFont");
            if (l_Node != null)
            {
                BigFont = l_Node.GetBool();
            }
            l_Node = Parent.FindChildByName("SustainTime");
            if (l_Node != null)
            {
                SustainTime = l_Node.GetFloat();
            }
            l_Node = Parent.FindChildByName("FadeTime");
            if (l_Node != null)
            {
                // A single FadeTime value sets both the fade-in and the fade-out lengths.
                InTime = l_Node.GetFloat();
                OutTime = InTime;
            }
            l_Node = Parent.FindChildByName("Keep");
            if (l_Node != null)
            {
                Keep = l_Node.GetBool();
            }
            l_Node = Parent.FindChildByName("Position");
            if (l_Node != null)
            {
                Pos = l_Node.GetVector2();
            }
        }
    }

    class GameStateTitle : GameStateBase
    {
        // Required objects.
        SpriteBatch m_SpriteBatch;

        private List<TitleSignEntry> m_TitleList;
        /// <summary>
        /// m_TitleList holds all signs and m_CurrentTitleCount is the index of the next one;
        /// m_CurrentTitles holds the signs now shown, and the last of them sets the sustain and
        /// fade-out lengths.
        /// </summary>
        private List<TitleSignEntry> m_CurrentTitles;
        private int m_CurrentTitleCount;
        private FrontTitleState m_TitleState;
        private LorvoTec.Timer m_TitleTimer;

        private LorvoTec.Hud.HudPage m_HudPage;

        private LorvoTec.Timer m_StateTimer;

        private System.Random m_Random;

        HudGroupUtil m_AddBarUtil;
        /// <summary>
        /// Attack, sustain and release timer whose value drives the message bar's alpha; it is
        /// replaced each time a new message is picked.
        /// </summary>
        TimerASR m_AddTimer;

        public GameStateTitle()
        {
            m_TitleList = new List<TitleSignEntry>();
            m_CurrentTitles = new List<TitleSignEntry>();
            m_CurrentTitleCount = 0;
            m_StateTimer = new LorvoTec.Timer(10.0f);
            // The title list is still empty here, so this goes straight to Sustain.
            TitleStateIn(true);
        }

        /// <summary>
        /// Init
        /// </summary>
        protected override void DoInit()
        {
            // Presence stuff
            GamerHelper.SetPresence(GamerPresenceMode.AtMenu);

            // Input is reset before this screen starts reading it, because any active input leaves
            // the screen at once.
            InputManager.GetInstance().Reset();

            m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);

            PropertyDoc l_StartScreenDoc = LorvoTec.PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\StartScreenLayout");
            m_HudPage = HudPage.LoadFromDoc(l_StartScreenDoc);
            m_HudPage.ResetItems();

            m_Random = new System.Random();

            // The bar is filled by CreateNewAdd and faded by Update, and both check it for null.
            m_AddBarUtil = new HudGroupUtil(m_HudPage, "AddBar", "AddBar");
            CreateNewAdd();
        }

        /// <summary>
        /// Picks the next bar text and sets how long it shows: 3 seconds plus 0.2 per character. A
        /// 20-character message therefore shows for 3 + 4 = 7 seconds between 2-second fades, and
        /// with no messages a fixed text stays for 30 seconds.
        /// </summary>
        private void CreateNewAdd() 
        {
            float l_ExtraTime = 3.0f;
            List<Highscore> l_Messages = HighscoreComponent.Global.GetGlobalMessages();
            if (m_AddBarUtil != null)
            {                
                if (l_Messages.Count > 0)
                {
                    // get a random message
                    int l_Index = m_Random.Next(l_Messages.Count);
                    m_AddBarUtil.Text = l_Messages[l_Index].Message;

                    l_ExtraTime += 0.2f * (float)l_Messages[l_Index].Message.Length;
                }
                else
                {
                    // default
                    m_AddBarUtil.Text = "v1.1";
                    l_ExtraTime = 30.0f;
                }
            }
            // The timer is created even when the bar is missing, so the update loop keeps cycling.
            m_AddTimer = new TimerASR(2.0f, l_ExtraTime, 2.0f);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="fDeltaTime">Time since we were last called.</param>
        public override void Update(float fDeltaTime)
        {
            m_StateTimer.Update(fDeltaTime);

            m_HudPage.Update(fDeltaTime);

            // Any active input leaves for the menu, and this runs on every frame while input stays
            // active.
            if (InputManager.GetInstance().ActiveCount() != 0)
            {
                StartMenu();
            }

            // handle add
            m_AddTimer.Update(fDeltaTime);
            // When a message's fade-out ends, another random one is picked, which may be the same
            // message.
            if (m_AddTimer.IsFinished())
            {
                CreateNewAdd();
            }
            if (m_AddBarUtil != null)
            {
                m_AddBarUtil.Alpha = m_AddTimer.Value();
            }
        }

        /// <summary>
        /// Draws the game name centred on a fixed point, with a black copy two pixels down and
        /// right underneath as a shadow, both at the given alpha.
        /// </summary>
        private void DrawTitle(float alpha)
        {
            SpriteFont l_Font = FontManager.GetInstance().Font(FontEnum.SFUI_Title);
            string l_TheGLPString = "The Green Light Project";
            Vector2 l_Size = l_Font.MeasureString(l_TheGLPString);
            Vector2 l_Pos = new Vector2(640, 250);
            m_SpriteBatch.DrawString(l_Font, l_TheGLPString, l_Pos - l_Size * 0.5f + new Vector2(2, 2), new Color(0, 0, 0, alpha));
            m_SpriteBatch.DrawString(l_Font, l_TheGLPString, l_Pos - l_Size * 0.5f, new Color(1, 1, 1, alpha));
        }

        /// <summary>
        /// Draw
        /// </summary>
        public override void Draw()
        {
            m_SpriteBatch.Begin();
            // The HUD page fades in with the progress of the global fade-in timer.
            m_HudPage.Draw(m_SpriteBatch, GLPMain.FadeInTimer.Progress());
            m_StateTimer.Progress();

            switch (m_TitleState)
            {
                case FrontTitleState.FadeIn:
                    {
                        m_TitleTimer.Progress();
                    }
                    break;
                case FrontTitleState.FadeOut:
                    {
                        m_TitleTimer.Progress();
                    }
                    break;
                default:
                    break;
            }

            m_SpriteBatch.End();
        }

        /// <summary>
        /// Queues the switch to the main menu, after first checking for a debug unlock.
        /// </summary>
        private void StartMenu()
        {
            // handle activation for special people
            GamePadState l_PadState = InputManager.GetInstance().DirectPadStateMaster().CurState;
            // Debug is enabled only if the left shoulder is held on the master pad and the gamer
            // signed in there has one of a fixed set of gamertags and is signed in to Live.
            if (l_PadState.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                // get the gamer signed in on the master pad
                SignedInGamer l_Gamer = GamerHelper.GetSignedInGamer((PlayerIndex)InputManager.GetInstance().MasterIndex());
                if (l_Gamer != null)
                {
                    if (l_Gamer.Gamertag == "TesterAlpha" || l_Gamer.Gamertag == "TesterBravo" || l_Gamer.Gamertag == "TesterCharlie")
                    {
                        if (l_Gamer.IsSignedInToLive == true)
                        {
                            // activate debug
                            Debug.GetInstance().Active = true;
                            Debug.GetInstance().IgnoreTime = false;
                        }
                    }
                }
            }

            AudioManager.GetInstance().PlayFX("WaveStart");
            // Hookup to the main menu
            GameProgress.GetInstance().SetSessionItem("menulist::Data\\MainMenu", "1");
            GameStateStackRequest l_Request = new GameStateStackRequest();
            // Clear out any old screens and hard reset.
            l_Request.Action = GameStateAction.DestroyToRoot;
            GameStateStack.GetInstance().AddCommand(l_Request);
            GameStateMenu l_Menu = new GameStateMenu();
            l_Request.State = l_Menu;
            l_Request.Action = GameStateAction.Push;
            GameStateStack.GetInstance().AddCommand(l_Request);
        }

        /// <summary>
        /// Starts fading in the next sign and adds it to those shown, unless Clear empties them
        /// first. Once every sign has been used, it stays in Sustain with a timer so long it does
        /// not end in practice.
        /// </summary>
        private void TitleStateIn(bool Clear)
        {
            if (Clear)
            {
                m_CurrentTitles.Clear();
            }

            // are there any more in the list?
            if (m_CurrentTitleCount < m_TitleList.Count)
            {
                TitleSignEntry l_Entry = m_TitleList[m_CurrentTitleCount++];
                m_CurrentTitles.Add(l_Entry);
                // fade in these guys and set timer
                m_TitleState = FrontTitleState.FadeIn;
                m_TitleTimer = new LorvoTec.Timer(l_Entry.InTime);
            }
            else
            {
                m_TitleState = FrontTitleState.Sustain;
                m_TitleTimer = new LorvoTec.Timer(100000.0f);
            }
        }

        /// <summary>
        /// Both helpers time their phase from the last shown sign, and they throw if no sign is
        /// shown.
        /// </summary>
        private void TitleStateSustain()
        {
            m_TitleState = FrontTitleState.Sustain;
            m_TitleTimer = new LorvoTec.Timer(m_CurrentTitles[m_CurrentTitles.Count - 1].SustainTime);
        }

        private void TitleStateOut()
        {
            m_TitleState = FrontTitleState.FadeOut;
            m_TitleTimer = new LorvoTec.Timer(m_CurrentTitles[m_CurrentTitles.Count - 1].OutTime);
        }
    }
}
