/*
 * Hosts the game. GLPMain sets up the graphics device, the managers and the content, runs the
 * per-frame update and draw loop, and keeps static lists of game data and high-score tables that
 * the rest of the program shares. Heavy loading runs through ThreadManager: Initialize queues
 * ThreadCommandInitalLoad, which reads audio banks, saves, game data, high-score tables, progress
 * and cached pages, while ThreadCommandTableSave writes a single table. GameTypeProvider and
 * GameEventProvider plug name-based type lookup and named events into the game state stack. On
 * exit the loop waits for the high-score thread before quitting.
 */
using System;
using System.Collections.Generic;
using LorvoTec;

namespace GreenLightProject
{

    class GameTypeProvider : LorvoTec.TypeProvider
    {
        /// <summary>
        /// Type.GetType with a name that is not assembly-qualified searches only the calling
        /// assembly and the core library, and returns null when nothing matches, so names must be
        /// full type names from this assembly or assembly-qualified names.
        /// </summary>
        public override Type FindType(string classname)
        {
            return Type.GetType(classname);
        }
    }

    class GameEventProvider : LorvoTec.CustomEventProvider
    {
        /// <summary>
        /// Compares the event name against each known name in turn, and an unknown name does
        /// nothing. SeedCoop and SeedVS only set the lobby's static ModeVS flag.
        /// </summary>
        public override void Trigger(string EventName)
        {
            if (EventName == "SeedSingle")
            {
                GreenLightProject.GameStates.GameStateGreenSurvival.SeedSingle();
            }

            if (EventName == "SeedCoop")
            {
                GreenLightProject.GameStates.GameStateLobbyMult.ModeVS = false;
            }

            if (EventName == "SeedVS")
            {
                GreenLightProject.GameStates.GameStateLobbyMult.ModeVS = true;
            }

            if (EventName == "TellAFriend")
            {
                try
                {
                    // Looks up the signed-in gamer for the master controller before composing; the
                    // returned value is not kept.
                    GamerHelper.GetSignedInGamer((Microsoft.Xna.Framework.PlayerIndex)InputManager.GetInstance().MasterIndex());

                    Microsoft.Xna.Framework.GamerServices.FriendCollection players = null;
                    Microsoft.Xna.Framework.GamerServices.Guide.ShowComposeMessage((Microsoft.Xna.Framework.PlayerIndex)InputManager.GetInstance().MasterIndex(), "Hey, I just played this game - Carcophony, it's awsome. You should try it!", players);
                }
                catch (Exception e)
                {
                    // Any exception from the lookup or the compose call is written to trace output
                    // and swallowed, so the event never passes a failure back to its caller.
                    System.Diagnostics.Trace.WriteLine(string.Format("Exception: {0}", e.Message));
                }
            }
        }
    }

    public class ThreadCommandInitalLoad : LorvoTec.ThreadCommand
    {
        /// <summary>
        /// Queued through ThreadManager by Initialize. Order matters: storage must be ready before
        /// anything is read from it, and the tables loaded below only exist after LoadGameData has
        /// filled m_HiScoreTables from the game data.
        /// </summary>
        public override void Execute()
        {            
            AudioManager.GetInstance().LoadBanks();
            
            StorageManager.GetInstance().WaitForStorage();

            Achievements.GetInstance().Load();

            GLPMain.LoadGameData();
            GreenLightProject.GameGraph.GameProfile.GetInstance().Load();

            Debug.GetInstance().AddText("Data Loaded");

            foreach (HighScoreTableSimple table in GLPMain.GetHiScoreTableList())
            {
                table.Load();
            }
            
            Debug.GetInstance().AddText("Tables Loaded");
            
            // The initial progress data is loaded from its content path before GameProgress.Load
            // is called.
            LorvoTec.GameProgress.GetInstance().LoadInital("Data\\ProgressDataInit");
            
            LorvoTec.GameProgress.GetInstance().Load();
                        
            PreCache.Docs();

            Debug.GetInstance().AddText("Pages Cachded");
            
            PreCache.Textures();
            
            Debug.GetInstance().AddText("Textures Cachded");

            GLPMain.m_LogBook.Load();

            // base.Execute runs last, after every load step has returned.
            base.Execute();
        }
    }

    public class ThreadCommandTableSave : LorvoTec.ThreadCommand
    {
        HighScoreTableSimple m_Table;

        public ThreadCommandTableSave(HighScoreTableSimple table)
        {
            m_Table = table;
        }
        /// <summary>
        /// Waits for storage, writes the table and commits the container, in that order, so the
        /// commit happens only after the write.
        /// </summary>
        public override void Execute()
        {
            StorageManager.GetInstance().WaitForStorage();                     
            m_Table.Save();            
            StorageManager.GetInstance().CommitContainer();                                    
            base.Execute();
        }
    }

    public class GLPMain : Microsoft.Xna.Framework.Game
    {
        Microsoft.Xna.Framework.GraphicsDeviceManager graphics;        
        Microsoft.Xna.Framework.Graphics.SpriteBatch m_SpriteBatch;

        LorvoTec.HighscoreComponent m_HSComponent;

        //Hud 
        GreenLightProject.Hud.AchievementHud m_AchievementHud;

        static private bool SafeFrame = false;
        
        /// <summary>
        /// Shared log book, created with the class and loaded by ThreadCommandInitalLoad.
        /// </summary>
        public static GreenLightProject.GameGraph.LogBook m_LogBook = new GreenLightProject.GameGraph.LogBook();

        GreenLightProject.GameGraph.GameProfile m_Profile;

        Microsoft.Xna.Framework.Graphics.SpriteFont m_FontMain;                
        
        LorvoTec.StringFormat m_BatchString;
        string m_StringFPS;
        
        float m_DeltaTime;

        /// <summary>
        /// Filled by LoadGameData from the load command; both lists are created in Initialize
        /// before that command is queued.
        /// </summary>
        public static List<GameData> m_GameData;
        public static List<HighScoreTableSimple> m_HiScoreTables;

        public static LorvoTec.Timer FadeInTimer = new LorvoTec.Timer(1f);

        public static LorvoTec.HistogramGraph m_TimeHistogram = new HistogramGraph(640);

        /// <summary>
        /// Requests a 1280 x 720 windowed back buffer and turns off the fixed time step, so Update
        /// receives the real frame time, which it then clamps.
        /// </summary>
        public GLPMain()
        {
            LorvoTec.GameProgress.SetTitle("Carcophony", "CC");
            graphics = new Microsoft.Xna.Framework.GraphicsDeviceManager(this);
            m_Profile  = new GreenLightProject.GameGraph.GameProfile();
                        
            Content.RootDirectory = "Content";            
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.IsFullScreen = false;

            this.IsFixedTimeStep = false;

            m_StringFPS = "FPS: ";
            m_BatchString = new StringFormat();
            m_DeltaTime = 1.0f;
        }

        /// <summary>
        /// Order matters here. GameStateStack and the content managers are set up before anything
        /// loads through them, and RenderTargetManager is sized from the preferred back-buffer
        /// size. base.Initialize, which in XNA calls LoadContent, runs before storage and the
        /// loaders start.
        /// </summary>
        protected override void Initialize()
        {
            this.Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

            // Records the device viewport as the full-screen viewport for cameras.
            Camera.FullViewPort = graphics.GraphicsDevice.Viewport;

            LorvoTec.GameStateStack.GetInstance().Initialise(graphics, Content, new GameTypeProvider(), new GameEventProvider());
            new GreenLightProject.GameStates.GameStateDebug();

            TextureManager.GetInstance().Initialise(Content);
            ShaderManager.GetInstance().Initialise(Content);
            FontManager.GetInstance().Initialise(Content);
            PropertyDocCache.GetInstance().Initalise(Content);

            LorvoTec.Hud.HudPage.m_Content = Content;

            // Four guest profile pictures, at indices 0 to 3, are handed to the player profile
            // manager.
            Microsoft.Xna.Framework.Graphics.Texture2D[] stockProfiles = new Microsoft.Xna.Framework.Graphics.Texture2D[4];
            stockProfiles[0] = LorvoTec.TextureManager.GetInstance().Texture("Textures\\guest_profile_1");
            stockProfiles[1] = LorvoTec.TextureManager.GetInstance().Texture("Textures\\guest_profile_2");
            stockProfiles[2] = LorvoTec.TextureManager.GetInstance().Texture("Textures\\guest_profile_3");
            stockProfiles[3] = LorvoTec.TextureManager.GetInstance().Texture("Textures\\guest_profile_4");
            LorvoTec.PlayerProfileManager.GetInstance().Init(stockProfiles);
            
            m_AchievementHud = new GreenLightProject.Hud.AchievementHud();

            LorvoTec.RenderTargetManager.GetInstance().Initialise(graphics, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

            //Load the audio, this may run on a thread later so just know your audio may be some time in becoming available....            
            AudioManager.GetInstance().Initialise("Content\\Audio\\", "AudioProject.xgs");

            base.Initialize();

            //Start loaders..
            StorageManager.GetInstance().Init();

            // Both lists must exist before the load command is queued, because that command adds
            // to them.
            m_GameData = new List<GameData>();
            m_HiScoreTables = new List<HighScoreTableSimple>();

            //Init the progress system, this has to happen after we have mounted the media            
            LorvoTec.GameProgress.GetInstance().GetVersion();

            ThreadCommandInitalLoad load = new ThreadCommandInitalLoad();
            ThreadManager.GetInstance().AddCommand(load);

            //Kick off the high score parser..
            m_HSComponent = new LorvoTec.HighscoreComponent(this, null, LorvoTec.GameProgress.GetTitle());
            // The high-score component runs on its own thread registered with ThreadManager;
            // Update waits for it to finalise before exiting.
            System.Threading.Thread hsThread = new System.Threading.Thread(m_HSComponent.ThreadRun);
            ThreadManager.GetInstance().AddThread(hsThread);

            //Start with a blank
            GameStateStackRequest request;
            // The logo state is the first state pushed; the request is queued on the stack rather
            // than applied here.
            request.State = new GreenLightProject.GameStates.GameStateLogo();
            request.Action = GameStateAction.Push;
            GameStateStack.GetInstance().AddCommand(request);
        }

        /// <summary>
        /// Creates one GameData per child of the GameData document's root, then one high-score
        /// table per distinct table name. Example: entries naming tables A, A and B give two
        /// tables, A and B, both built from the default score path, and entries that share a name
        /// share one table.
        /// </summary>
        public static void LoadGameData()
        {
            PropertyDoc Doc = PropertyDocCache.GetInstance().PropertyDoc("Data\\GameData");
            PropertyNode Root = Doc.GetRoot();
            foreach (PropertyNode child in Root.Children())
            {
                GameData data = new GameData();
                data.Load(child);
                m_GameData.Add(data);
            }

            String DefaultHSPath = "Data\\DefaultHiScores";
            foreach (GameData g in m_GameData)
            {
                HighScoreTableSimple table = GetHiScoreTable(g.HiScoreTable);
                if (table == null)
                {
                    m_HiScoreTables.Add(new HighScoreTableSimple(g.HiScoreTable, DefaultHSPath));
                }
            }
        }
       
        /// <summary>
        /// Called from base.Initialize. Registers every font under its FontEnum key; other code,
        /// such as ScoreFeedback.Draw, fetches SFUI_Verdana14, SFUI_Verdana16 and SFUI_TitleMedium
        /// by these keys, so they must stay registered.
        /// </summary>
        protected override void LoadContent()
        {
            m_SpriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(GraphicsDevice);

            FontManager.GetInstance().AddFont(FontEnum.DEBUG, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("DebugFont"));
            FontManager.GetInstance().AddFont(FontEnum.SCORE_FEEDBACK, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Arial"));

            FontManager.GetInstance().AddFont(FontEnum.SFUI_Verdana14, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/Verdana14"));
            FontManager.GetInstance().AddFont(FontEnum.SFUI_Verdana16, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/Verdana16"));
            FontManager.GetInstance().AddFont(FontEnum.SFUI_Title, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/Title"));
            FontManager.GetInstance().AddFont(FontEnum.SFUI_TitleMedium, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/TitleMedium"));
            FontManager.GetInstance().AddFont(FontEnum.SFUI_TitleSmall, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/TitleSmall"));
            FontManager.GetInstance().AddFont(FontEnum.XBOXPAD, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("xboxControllerSpriteFont"));
            FontManager.GetInstance().AddFont(FontEnum.DealerPlateMedium, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/DealerPlateMedium"));
            FontManager.GetInstance().AddFont(FontEnum.QuantumMedium, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/QuantumMedium"));
            FontManager.GetInstance().AddFont(FontEnum.QuantumMedium2x, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/QuantumMedium2x"));
            FontManager.GetInstance().AddFont(FontEnum.TrebuchetMS12, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/TrebuchetMS12"));
            FontManager.GetInstance().AddFont(FontEnum.TrebuchetMS14, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/TrebuchetMS14"));
            FontManager.GetInstance().AddFont(FontEnum.FONT_KROFTY, Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Fonts/Krofty"));
            
            // The debug font is handed to Debug before Debug.Init is called.
            m_FontMain = FontManager.GetInstance().Font(FontEnum.DEBUG);
            
            Debug.GetInstance().SetFont(m_FontMain);
            Debug.GetInstance().Init(GraphicsDevice, Content);
            
        }

        public static List<HighScoreTableSimple> GetHiScoreTableList()
        {
            return m_HiScoreTables;
        }
        public static List<GameData> GetGameDataList()
        {
            return m_GameData;
        }
        
        /// <summary>
        /// Returns the Name of the first game data entry that uses this table, or an empty string
        /// when no entry does.
        /// </summary>
        public static string GetHiScoreTableName(string HiScoreTable)
        {
            foreach (GameData g in m_GameData)
            {
                if (HiScoreTable == g.HiScoreTable)
                {
                    return g.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Linear search by name that returns null when no table matches; LoadGameData and
        /// SaveHiScoreTable both test for that null.
        /// </summary>
        public static HighScoreTableSimple GetHiScoreTable( string name)
        {
            foreach (HighScoreTableSimple h in m_HiScoreTables)
            {
                if (h.Name == name)
                {
                    return h;
                }
            }
            return null;
        }

        /// <summary>
        /// An unknown name yields 0, which is also the index of the first table, so the result
        /// cannot tell a miss from a match at index 0.
        /// </summary>
        public static int GetHiScoreTableIndex(string name)
        {
            for (int i = 0; i < m_HiScoreTables.Count; i++)
            {
                if (m_HiScoreTables[i].Name == name)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// An unknown name is ignored. Otherwise the save is queued on ThreadManager, so the table
        /// is written after this call returns.
        /// </summary>
        public static void SaveHiScoreTable(string name)
        {
            HighScoreTableSimple h = GetHiScoreTable(name);
            if (h != null)
            {
                ThreadCommandTableSave save = new ThreadCommandTableSave(h);
                ThreadManager.GetInstance().AddCommand(save);
            }
        }
        protected override void UnloadContent()
        {

        }

        /// <summary>
        /// Storage and profile managers are updated every frame, including the frame that exits.
        /// </summary>
        protected override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            StorageManager.GetInstance().Update();
            PlayerProfileManager.GetInstance().Update();

            // On exit the worker threads are shut down, and the loop sleeps 1 ms at a time until
            // the high-score component reports that it is finalised, then exits and skips the rest
            // of the frame.
            if (LorvoTec.GameStateStack.GetInstance().RequestExit)
            {
                LorvoTec.ThreadManager.GetInstance().Shutdown();
                while(!LorvoTec.HighscoreComponent.Finalised)
                {
                    System.Threading.Thread.Sleep(1);
                }
                Exit();
                return;
            }
            
            // The clamp below caps the step at 0.05 s. Example: a 120 ms frame becomes 0.05.
            m_DeltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            //Force to 20 updates per second at lowest, should not go beyond this but, just make sure
            if (m_DeltaTime > 0.05f)
                m_DeltaTime = 0.05f;

            // The histogram and the high-score time accumulator both receive the clamped delta.
            m_TimeHistogram.AddValue(m_DeltaTime);

            Debug.GetInstance().Update(m_DeltaTime);
            LorvoTec.HighscoreComponent.TimeAcc += m_DeltaTime;

            // Game states update before InputManager.Update is called for this frame.
            GameStateStack.GetInstance().Update(m_DeltaTime);
            
            //This shouldn't really be here but, hej ?            
            m_AchievementHud.Update(m_DeltaTime);
            
            //Update the input manager
            LorvoTec.InputManager.GetInstance().Update();                                                                                     

            base.Update(gameTime);  
        }
              
        /// <summary>
        /// The scene is drawn into the main render target, which is then copied to the back buffer.
        /// In XNA a target's texture is usable only after the device has been switched away from
        /// it, so SetRenderTarget(0, null) must come before GetTexture.
        /// </summary>
        protected override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            Microsoft.Xna.Framework.Graphics.RenderTarget2D mainTarget = RenderTargetManager.GetInstance().Target(RT.Main);
            graphics.GraphicsDevice.SetRenderTarget(0, mainTarget);
            // No depth-stencil buffer is bound while drawing into the main target.
            graphics.GraphicsDevice.DepthStencilBuffer = null;
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Graphics.Color.CornflowerBlue);

            GameStateStack.GetInstance().Draw();

            graphics.GraphicsDevice.SetRenderTarget(0, null);                

            // SpriteBlendMode.None copies the scene texture opaquely, ignoring its alpha.
            m_SpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.None);

            m_SpriteBatch.Draw(mainTarget.GetTexture(), new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f), Microsoft.Xna.Framework.Graphics.Color.White);
            
            m_SpriteBatch.End();

            // A second batch with default alpha blending draws the achievement HUD and the debug
            // overlays on top of the scene.
            m_SpriteBatch.Begin();

            m_AchievementHud.Draw(m_SpriteBatch);

            Debug.GetInstance().Draw(m_SpriteBatch);

            GreenLightProject.GameStates.GameStateDebug.StaticDraw(m_SpriteBatch);
            
            m_SpriteBatch.End();

            //Draw the 3d vectors tagged in the scene
            Debug.GetInstance().Draw2D(GraphicsDevice);
            // Reset runs only after every debug draw call for this frame has finished.
            LorvoTec.Debug.GetInstance().Reset();            
                                 
            base.Draw(gameTime);
        }
    }

}
