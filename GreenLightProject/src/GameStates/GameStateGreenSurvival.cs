using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LorvoTec;
using LorvoTec.Hud;
using GreenLightProject.GameGraph;
using GreenLightProject.Hud;

namespace GreenLightProject.GameStates
{
    /// <summary>
    /// Log book game types: 0 single (and co-op), 1 versus.
    /// </summary>
    internal enum GameType
    {
        GameType_Survival,
        GameType_SurvivalVS
    }

    /// <summary>
    /// Survival: waves of cars on one map until the danger countdown runs out. Every party player
    /// switches lights in the same world, so co-op is this state with two to four players; the
    /// versus state derives from it.
    ///
    /// Survival doc (SurvivalDataFile, e.g. Data\SurvivalData1), children of the root:
    ///   MapName       map doc passed to GameWorld.Init, e.g. Data\Design1
    ///   CurveBias     float, optional (1)
    ///   PlayerStarts  one NodeID child per party slot, in slot order: the light each player starts
    ///                 on, -1 (or no entry) for the light nearest the centre
    ///   Waves         one Wave child per wave, in order, read by WaveDef.Load (Cars, SpawnInterval,
    ///                 BonusTime, RotationSpeed, Disable/EnableLinkFromID/ToID). A wave keeps the
    ///                 values of the wave before it that it does not list, but not its link changes.
    ///   Camera, Ambulances, DisableLinks   optional, as read by GameWorld and the versus state
    /// </summary>
    internal class GameStateGreenSurvival : GameStateGreen
    {
        public static List<SurvivalPlayer> PlayerParty = new List<SurvivalPlayer>();
        public static string SurvivalDataFile;
        public static string SurvivalTable;
        public static string SurvivalMapName;
        public static int SurvivalMapIndex;

        /// <summary>
        /// Rotation per 1/60 s for a wave RotationSpeed of 1.
        /// </summary>
        protected const float RotationStep = 0.0002727075f;

        /// <summary>
        /// The world's backdrop colour, which the wave bonus brightens.
        /// </summary>
        static readonly Vector4 BackDropBase = new Vector4(0.0f, 0.5f, 0.0f, 1.0f);

        protected float m_CurveBias;
        protected int[] m_MultiSpawnNodeID;
        protected Texture2D m_CarIcon;
        protected HudPage m_HudPage;
        protected HudText m_WaveItem;
        protected HudText m_CarsItem;
        protected int m_Cars;
        protected int m_Wave;
        protected SurvivalState m_State;
        protected Timer m_StateTimer;
        protected float m_SpawnTime;
        protected float m_SpawnCounter;
        protected int m_NextAmb;
        protected Cue m_FxCue;
        protected Random m_Random;
        protected float m_BackDropFraction = 0.0f;
        protected bool m_GameOverMusic = false;
        protected Timer m_PresenceUpdateTimer;

        List<WaveDef> m_Waves;
        Entity m_Ambulance;
        int m_AmbCount;
        float m_Angle;
        HudGroupUtil m_GameOverTitleGroup;
        HudPage m_ControlsPage;
        ScorePanel m_ScorePanel;
        GameStateGameOver m_GameOverState;

        public GameStateGreenSurvival()
        {
            m_Random = new Random();
            m_Waves = new List<WaveDef>();
        }

        /// <summary>
        /// One player, on the master pad. The Survival* statics are left for the caller to set.
        /// </summary>
        public static void SeedSingle()
        {
            SurvivalPlayer Player;
            Player.InputIndex = InputManager.GetInstance().MasterIndex();
            Player.TeamIndex = 0;

            PlayerParty.Clear();
            PlayerParty.Add(Player);
            InputManager.GetInstance().StartSession(1);
        }

        /// <summary>
        /// Reads the curve bias, player starts and waves of a survival doc and returns its map name.
        /// </summary>
        protected string LoadBasicSurvivalData(PropertyNode Root)
        {
            m_CurveBias = 1.0f;
            PropertyNode Node = Root.FindChildByName("CurveBias");
            if (Node != null)
            {
                m_CurveBias = Node.GetFloat();
            }

            m_MultiSpawnNodeID = new int[] { -1, -1, -1, -1 };
            Node = Root.FindChildByName("PlayerStarts");
            if (Node != null)
            {
                int Slot = 0;
                foreach (PropertyNode Start in Node.Children())
                {
                    m_MultiSpawnNodeID[Slot] = Start.GetInt();
                    Slot++;
                }
            }

            // One def is loaded wave after wave, so each wave starts from the one before it.
            m_Waves.Clear();
            WaveDef Def = new WaveDef();
            foreach (PropertyNode WaveNode in Root.FindChildByName("Waves").Children())
            {
                Def.Load(WaveNode);
                m_Waves.Add(Def);
            }

            return Root.FindChildByName("MapName").GetString();
        }

        /// <summary>
        /// Wave n, counted from 1. The intro (0) reads the first wave and waves past the last repeat
        /// it, so survival never runs out of waves.
        /// </summary>
        protected WaveDef Wave(int n)
        {
            return m_Waves[Math.Max(0, Math.Min(n, m_Waves.Count) - 1)];
        }

        protected override void DoInit()
        {
            PerformanceFeedback.EndGame = false;
            TrafficLightManager.PlayerEnabled = true;
            Entity.FadeOutOnExit = true;

            PropertyDoc PDoc = PropertyDocCache.GetInstance().PropertyDoc(SurvivalDataFile);
            string File = LoadBasicSurvivalData(PDoc.GetRoot());

            GameWorld World = new GameWorld();
            m_WorldList.Add(World);

            World.ScoreCard.SetActive(true);
            World.Init(m_Graphics.GraphicsDevice, m_Content, File, Camera.FullViewPort, m_CurveBias);
            World.CreateQueues(true, Vector2.Zero, false);
            World.BackdropInit();

            for (int i = 0; i < PlayerParty.Count; i++)
            {
                InputManager.GetInstance().DirectPadState(PlayerParty[i].InputIndex);
                World.TrafficManager.AddPlayer(PlayerParty[i].InputIndex, PlayerParty.Count > 1, m_MultiSpawnNodeID[i], 0);
            }

            PropertyNode CameraNode = PDoc.GetRoot().FindChildByName("Camera");
            if (CameraNode != null)
            {
                World.LoadCameras(CameraNode);
            }

            PropertyNode AmbulanceNode = PDoc.GetRoot().FindChildByName("Ambulances");
            if (AmbulanceNode != null)
            {
                World.LoadAmbulance(AmbulanceNode);
            }

            // Players are primed after the cameras and ambulances have loaded.
            World.TrafficManager.Prime();

            m_HudPage = HudPage.LoadFromDoc(PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\GameHudLayout"));
            m_HudPage.ResetItems();
            m_GameOverTitleGroup = new HudGroupUtil(m_HudPage, "GameOverTitle", "GameOverTitle");
            m_GameOverTitleGroup.Enabled = false;
            UpdateProfileHud();

            m_ControlsPage = HudPage.LoadFromDoc(PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\GameHudControlsLayout"));

            // The score, multiplier, wave and cars left sit on a framed panel.
            PanelScheme Scheme = new PanelScheme();
            Texture2D Panel = TextureManager.GetInstance().Texture("Textures\\panel_base");
            Scheme.SetTextures(Panel, Panel, Panel, ShaderManager.GetInstance().Shader("Shaders\\GraySprite"));
            m_ScorePanel = new ScorePanel();
            m_ScorePanel.SetScheme(Scheme);

            m_Cars = Wave(1).Cars;
            m_Wave = 0;
            m_AmbCount = 0;
            m_State = SurvivalState.Intro;
            m_StateTimer = new Timer(3.0f);

            StartMusic();
            InitBase();
        }

        /// <summary>
        /// Set-up shared with the versus state, which calls it last in its DoInit.
        /// </summary>
        protected void InitBase()
        {
            // GameStateGreen draws the page (not while paused or in menu mode) and shuts it down.
            m_Hud = m_HudPage;
            m_PresenceUpdateTimer = new Timer(15.0f);
            UpdatePresence();
            base.DoInit();
        }

        public override void Shutdown()
        {
            StopSiren();
            base.Shutdown();
        }

        protected override void StartMusic()
        {
            AudioManager.GetInstance().StartMusic("Music1");
            AudioManager.GetInstance().SetMusicDepth(0.0f);
            AudioManager.GetInstance().SetMusicPitch(1.0f);
        }

        public virtual void UpdatePresence()
        {
            GamerHelper.SetPresence(PlayerParty.Count > 1 ? GamerPresenceMode.LocalCoOp : GamerPresenceMode.SurvivalMode);
        }

        /// <summary>
        /// Pauses or resumes play and the siren.
        /// </summary>
        protected void SetPaused(bool Paused)
        {
            m_Paused = Paused;
            if (m_FxCue != null)
            {
                if (Paused)
                {
                    m_FxCue.Pause();
                }
                else
                {
                    m_FxCue.Resume();
                }
            }
        }

        /// <summary>
        /// Shows the name and icon of each party player in the page's group Player1 to Player4, by
        /// pad; the groups of pads not playing are hidden.
        /// </summary>
        protected void UpdateProfileHud()
        {
            for (int Slot = 0; Slot < 4; Slot++)
            {
                new HudGroupUtil(m_HudPage, "Player" + (Slot + 1).ToString(), "").Enabled = false;
            }

            foreach (SurvivalPlayer Player in PlayerParty)
            {
                PlayerProfile Profile = PlayerProfileManager.GetInstance().Profile(Player.InputIndex);
                HudGroupUtil Group = new HudGroupUtil(m_HudPage, "Player" + (Player.InputIndex + 1).ToString(), "Name");
                Group.Enabled = true;
                Group.Text = Profile.Name;
                ((HudPanel)Group.GetItem("Icon")).SetTexture(Profile.Icon);
            }
        }

        /// <summary>
        /// The name of the first party player.
        /// </summary>
        protected string PlayerName()
        {
            return PlayerProfileManager.GetInstance().Profile(PlayerParty[0].InputIndex).Name;
        }

        /// <summary>
        /// Queues one car into every world each spawn interval; true once the wave has no cars left.
        /// </summary>
        protected bool SpawnUpdate(float fDeltaTime)
        {
            m_SpawnCounter += fDeltaTime;
            if (m_Cars > 0 && m_SpawnCounter >= m_SpawnTime)
            {
                m_SpawnCounter -= m_SpawnTime;
                m_Cars--;
                foreach (GameWorld World in m_WorldList)
                {
                    World.SpawnToQueue();
                }
            }
            return m_Cars == 0;
        }

        /// <summary>
        /// Draws one car icon per car left, in rows of 51 going up from y 640, growing left from x
        /// with flipped icons when Flip is set, else right. The sprite batch must be open.
        /// </summary>
        protected void DrawCarsRemaining(float x, bool Flip)
        {
            int Dir = Flip ? -1 : 1;
            SpriteEffects Effect = Flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            Rectangle IconRect = new Rectangle(0, 0, 16, 16);

            for (int i = 0; i < m_Cars; i++)
            {
                Vector2 Pos = new Vector2(x + 6 * Dir * (i % 51), 640.0f - (i / 51) * m_CarIcon.Height);
                m_SpriteBatch.Draw(m_CarIcon, Pos, IconRect, new Color(1.0f, 1.0f, 1.0f, 0.6f), 0.0f, Vector2.Zero, 1.0f, Effect, 0.0f);
            }
        }

        protected void DrawBase()
        {
            base.Draw();
        }

        public override void Update(float fDeltaTime)
        {
            // The versus page shows the wave and the cars left; the single page leaves them to the
            // score panel.
            if (m_WaveItem != null)
            {
                m_WaveItem.GetFormat().Format("", m_Wave);
                m_CarsItem.GetFormat().Format("", m_Cars);
            }
            m_HudPage.Update(fDeltaTime);
            base.Update(fDeltaTime);
        }

        protected override void DoUpdate(float fDeltaTime)
        {
            GameWorld World = m_WorldList[0];
            GameStateStackRequest Request;

            if (m_GameOver)
            {
                // The music slows down over the game-over timer; then the lights go out and the
                // game-over screen comes up.
                if (!m_GameOverMusic)
                {
                    AudioManager.GetInstance().SetMusicPitch(1.0f - m_GameOverTimer.Progress());
                }
                if (m_GameOverTimer.IsFinished() && !m_GameOverMusic)
                {
                    World.TrafficLightsState(false);
                    AudioManager.GetInstance().SetMusicPitch(1.0f);

                    Request.State = m_GameOverState;
                    Request.Action = GameStateAction.Push;
                    GameStateStack.GetInstance().AddCommand(Request);
                    m_GameOverMusic = true;
                }
            }
            else
            {
                if (m_Paused)
                {
                    // Back on top means the pause menu has closed.
                    if (GameStateStack.GetInstance().IsTop(this))
                    {
                        SetPaused(false);
                    }
                }
                else
                {
                    m_PresenceUpdateTimer.Update(fDeltaTime);
                    if (m_PresenceUpdateTimer.IsFinished())
                    {
                        m_PresenceUpdateTimer = new Timer(15.0f);
                        UpdatePresence();
                    }

                    // Start on the master pad, or the system guide opening, pauses.
                    if (Guide.IsVisible || (GameStateStack.GetInstance().IsTop(this) && InputManager.GetInstance().DirectPadStateMaster().JustPressed(Buttons.Start)))
                    {
                        SetPaused(true);
                        GameStateMenu Menu = new GameStateMenu();
                        Menu.MenuFile = "Data\\HudPages\\PauseMenuLayout";
                        Request.State = Menu;
                        Request.Action = GameStateAction.Push;
                        GameStateStack.GetInstance().AddCommand(Request);
                    }
                }
            }

            if (PlayerProfileManager.GetInstance().HasChanged)
            {
                UpdateProfileHud();
            }

            // The map turns at the wave's rotation speed; the reverse matrix turns twice as far.
            m_Angle += RotationStep * 60.0f * fDeltaTime * Wave(m_Wave).RotationSpeed;
            World.TransMatrix = Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), m_Angle);
            World.TransMatrixRev = Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), 2.0f * m_Angle);

            // During the wave bonus the backdrop pulses brighter; elsewhere it eases back.
            float BackDrop = 0.0f;
            if (m_State == SurvivalState.WaveBonus)
            {
                BackDrop = (float)Math.Sin(m_StateTimer.TimeLeft()) * 0.8f + 0.5f;
            }
            m_BackDropFraction += (BackDrop - m_BackDropFraction) * fDeltaTime;
            m_BackDropFraction = MathHelper.Clamp(m_BackDropFraction, 0.0f, 1.0f);
            Vector4 BackBright = MathsHelp.Min(BackDropBase * 1.7f, new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
            World.BackDropColour = BackDropBase * (1.0f - m_BackDropFraction) + BackBright * m_BackDropFraction;

            World.UpdateCamera(fDeltaTime);
            World.SpawnFlush(m_Random);

            foreach (SurvivalPlayer Player in PlayerParty)
            {
                InputPlayer Input = InputManager.GetInstance().DirectPadState(Player.InputIndex);
                if (Input.JustPressed(Buttons.LeftShoulder))
                {
                    World.DecCameraMode();
                }
                if (Input.JustPressed(Buttons.RightShoulder))
                {
                    World.IncCameraMode();
                }
            }

            // While the danger countdown runs the colour drains and the time left is shown.
            m_SaturationTarget = 1.0f;
            float TimeOut = World.EndGameTime();
            m_GameOverTitleGroup.Enabled = TimeOut > 0.0f;
            if (TimeOut > 0.0f)
            {
                m_SaturationTarget = TimeOut / 10.0f;
                m_GameOverTitleGroup.Alpha = 1.0f - World.EndGamePulse();
                StringFormat Format = m_GameOverTitleGroup.GetFormat();
                Format.Reset();
                Format.AddFormatTime(TimeOut, false);
            }

            if (m_GameOver)
            {
                m_SaturationTarget = 0.0f;
                return;
            }

            if (World.EndGameCondition())
            {
                EnterGameOver();
                return;
            }

            // Nothing reads the exit log here; it is emptied so it does not grow.
            World.ScoreCard.m_CarsExit.Clear();

            m_StateTimer.Update(fDeltaTime);

            switch (m_State)
            {
                case SurvivalState.Intro:
                    if (m_StateTimer.IsFinished())
                    {
                        StateWaveEnter();
                    }
                    break;

                case SurvivalState.WaveEnter:
                    if (m_StateTimer.IsFinished())
                    {
                        m_State = SurvivalState.WaveInProgress;
                    }
                    break;

                case SurvivalState.WaveInProgress:
                    if (SpawnUpdate(fDeltaTime))
                    {
                        StateWaveBonus();
                    }
                    break;

                case SurvivalState.WaveBonus:
                    // The ambulance scores when it reaches its hospital. It is lost when the bonus
                    // time runs out or a closed road makes it expire.
                    if (m_Ambulance.State() == EntityMoveState.EndOfTrip)
                    {
                        AudioManager.GetInstance().PlayFX("AmbSuccess");
                        World.NukeCars(0.5f);
                        m_AmbCount++;
                        StateWaveBonusCoolDown();
                    }
                    else if (m_StateTimer.IsFinished() || m_Ambulance.State() == EntityMoveState.Expired)
                    {
                        m_Ambulance.ScheduleExpire();
                        StateWaveBonusCoolDown();
                    }
                    break;

                case SurvivalState.WaveBonusCoolDown:
                    if (m_StateTimer.IsFinished())
                    {
                        StateWaveEnter();
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts the next wave. Its road changes are made when the wave is first reached, not when
        /// the last wave repeats.
        /// </summary>
        private void StateWaveEnter()
        {
            GameWorld World = m_WorldList[0];

            AudioManager.GetInstance().PlayFX("WaveStart");
            m_StateTimer = new Timer(2.0f);
            m_State = SurvivalState.WaveEnter;
            m_Wave++;

            WaveDef Def = Wave(m_Wave);
            m_Cars = Def.Cars;
            m_SpawnTime = Def.SpawnTime;
            m_SpawnCounter = 0;

            if (m_Wave <= m_Waves.Count)
            {
                if (Def.EnableNodeID != -1)
                {
                    World.EnableLink(Def.EnableNodeID, Def.EnableNodeToID);
                }
                if (Def.DisableNodeID != -1)
                {
                    // The camera zooms in on the road, which closes when the zoom ends.
                    GameNodeLink Link = World.GameGraph.FindByID(Def.DisableNodeID).GetLinkTo(World.GameGraph.FindByID(Def.DisableNodeToID));
                    World.SetZoom(3.0f, Link.m_Curve.GetPoint(0.5f), Link.m_Curve.GetTangent(0.5f));
                    World.ScheduleDisable(Def.DisableNodeID, Def.DisableNodeToID);
                    AudioManager.GetInstance().PlayFX("Zoom");
                }
            }
        }

        /// <summary>
        /// Sends an ambulance, routes taken in turn, to reach its hospital within the wave's bonus
        /// time.
        /// </summary>
        private void StateWaveBonus()
        {
            GameWorld World = m_WorldList[0];

            m_StateTimer = new Timer(Wave(m_Wave).BonusTime);
            m_State = SurvivalState.WaveBonus;

            int Route = m_NextAmb;
            m_NextAmb = (m_NextAmb + 1) % World.AmbulanceRouteCount();
            m_Ambulance = World.SpawnAmbulance(Route);
            m_FxCue = AudioManager.GetInstance().PlayFXCue("Siren");
        }

        private void StateWaveBonusCoolDown()
        {
            StopSiren();
            m_Ambulance = null;
            m_State = SurvivalState.WaveBonusCoolDown;
            m_StateTimer = new Timer(3.0f);
            m_WorldList[0].RemoveHospitalFeedback();
        }

        private void StopSiren()
        {
            if (m_FxCue != null)
            {
                m_FxCue.Stop(AudioStopOptions.AsAuthored);
                m_FxCue = null;
            }
        }

        /// <summary>
        /// Ends the game: the score goes into the map's hi-score table, its leaderboard and the log
        /// book, and the game-over screen, which leads to name entry, is made ready for when the
        /// music has run down.
        /// </summary>
        private void EnterGameOver()
        {
            GameWorld World = m_WorldList[0];
            ScoreCard Card = World.ScoreCard;

            World.CancelDisable();
            World.TerminateFeedback();
            StopSiren();

            m_MenuMode = true;
            m_GameOverTimer = new Timer(2.0f);
            m_GameOver = true;

            Achievements.GetInstance().ScheduleSave();

            HighScoreTableEntry Entry = new HighScoreTableEntry();
            Entry.Name = PlayerName();
            Entry.Score = Card.Score;
            Entry.Data = m_Wave;

            // Sorted but not cropped, so the new entry keeps a row to be named in.
            HighScoreTableSimple Table = GLPMain.GetHiScoreTable(SurvivalTable);
            Table.AddEntry(Entry);
            Table.SortAndCrop(Table.Count());

            GameStateHiScores HiScores = new GameStateHiScores();
            HiScores.m_TableIndex = GLPMain.GetHiScoreTableIndex(SurvivalTable);
            HiScores.m_StatTotalTime = Card.TotalTime;
            HiScores.m_StatTotalCars = Card.SocredCars;
            HiScores.m_StatAmb = m_AmbCount;
            HiScores.m_StatWave = m_Wave;

            // The global lists of the hi-score screen read leaderboard table index + 1.
            HighscoreComponent.Global.AddHighscore(HiScores.m_TableIndex + 1, GamerHelper.GetSignedInGamerTag(
                (PlayerIndex)InputManager.GetInstance().MasterIndex(), "Nobody"), Card.Score, m_Wave.ToString());

            m_GameOverState = new GameStateGameOver();
            m_GameOverState.SetScore(Card);
            m_GameOverState.m_MyEntry = Entry;
            m_GameOverState.m_HiScoreTableName = SurvivalTable;
            m_GameOverState.m_HiScoreState = HiScores;

            LogBookEntry Log = new LogBookEntry();
            Log.User = PlayerName();
            Log.When = DateTime.Now;
            Log.Duration = (int)Card.TotalTime;
            Log.Cars = Card.SocredCars;
            Log.Wave = m_Wave;
            Log.Score = Card.Score;
            Log.AmbCount = m_AmbCount;
            Log.GameType = (int)GameType.GameType_Survival;
            Log.PlayerCount = PlayerParty.Count;
            Log.Map = SurvivalMapIndex;
            GLPMain.m_LogBook.AddEntry(Log);
        }

        /// <summary>
        /// The score panel and, during the first wave, the controls page. The versus state draws
        /// neither.
        /// </summary>
        protected override void DoDrawSprites()
        {
            if (!m_MenuMode && !m_Paused)
            {
                ScoreCard Card = m_WorldList[0].ScoreCard;
                m_ScorePanel.Score = Card.Score;
                m_ScorePanel.Mult = Card.Mult;
                m_ScorePanel.Wave = m_Wave;
                m_ScorePanel.Cars = m_Cars;
                m_ScorePanel.Draw(m_SpriteBatch);

                if (m_Wave <= 1)
                {
                    m_ControlsPage.Draw(m_SpriteBatch, 1.0f);
                }
            }
        }
    }
}
