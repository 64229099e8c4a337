/*
 * Runs the tutorial as a game state built from one world loaded from the tutorial map, a HUD page,
 * and a script. The SC command classes act on the state through the script's ContextData. DoInit
 * builds the world, hides most HUD items and loads the script. Each frame, DoUpdate advances
 * timers, releases queued cars, eases colour saturation near the end of play, and steps the HUD
 * and script. Each command reads its settings from a PropertyNode in Load and acts in Setup. It
 * signals completion through m_Finished, which instant commands set at once and waiting commands
 * set from Update.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LorvoTec;
using GreenLightProject.GameGraph;

namespace GreenLightProject.GameStates
{
    class GameStateGreenTutorial : GameStateGreen
    {
        Timer m_StateTimer;
        Random m_Random;
        int m_SpawnTerm;
        Timer m_SpawnTimer;
        Timer m_InitialTimer;
        float m_MeshAlpha;
        string m_MapName;
        SimpleScript m_Script;								    //Tutorial script object
        /// <summary>
        /// Cars still to release. The Spawn script command sets this and DoUpdate counts it down.
        /// </summary>
        int m_SpawnCars;
        LorvoTec.Hud.HudPage m_HudPage;

        public GameStateGreenTutorial()
        {
            m_Script = new SimpleScript("GreenLightProject.GameStates.");
            // Every command's Setup reaches this state through ContextData, so it must be set
            // before the script runs.
            m_Script.ContextData = this;
            // Stays true until DoInit clears it, just before base.DoInit runs.
            m_MenuMode = true;
            m_MapName = "Data\\Tutorial";
        }

        public LorvoTec.Hud.HudPage GetHudPage() {
            return m_HudPage;
        }

        public void SetSpawn(int Sp) {
            m_SpawnCars = Sp;
        }

        public int ScoredCars() {
            // Reads the first world's score card. The CarsExit wait compares this value with its
            // Data.
            return m_WorldList[0].ScoreCard.SocredCars;
        }

        public override void Shutdown()
        {
			// Undoes the DoInit change to this static flag so other states get reverse control
			// back.
			TraficLightPlayer.ReverseControlEnabled = true;
            m_HudPage.Shutdown();
            base.Shutdown();
        }

        protected override void DoInit()
        {
			// This and FadeOutOnExit are static settings, so they apply beyond this state while it
			// runs.
			TraficLightPlayer.ReverseControlEnabled = false;

            Entity.FadeOutOnExit = false;

            m_SpawnCars = 0;

            GameWorld World = new GameWorld();
            World.Init(m_Graphics.GraphicsDevice, m_Content, m_MapName, Camera.FullViewPort, 1.0f);
            World.CreateQueues(false, new Vector2(0, 0), false);
            // The world must be in m_WorldList before StartOver runs, because StartOver reads
            // entry 0.
            m_WorldList.Add(World);

            World.TrafficManager.AddPlayer(InputManager.GetInstance().MasterIndex(), false, 0, 0);
            World.TrafficManager.Prime();
            World.ScoreCard.SetActive(true);
            World.ScoreCard.SetAchUpdate(false);

            //Setup hud page
            PropertyDoc PageDoc = PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\TutorialHudLayout");
            m_HudPage = LorvoTec.Hud.HudPage.LoadFromDoc(PageDoc);
            //Specific item enables/disables
            foreach (LorvoTec.Hud.HudItem I in m_HudPage.Items)
            {
                // Everything but the background starts hidden. The permanent group is switched on
                // straight away, and script HUD fades enable other groups as the lesson proceeds.
                if (I.Name != "Background")
                    I.Enabled = false;
            }
            //Enable permanent items
            LorvoTec.Hud.HudGroupUtil permanent = new LorvoTec.Hud.HudGroupUtil(m_HudPage, "permanent", "");
            permanent.Enabled = true;

            // Loaded after m_HudPage exists, since HUD fade commands fetch the page through
            // GetHudPage.
            m_Script.Load("Data\\TutorialScript");

            m_SpawnTerm = 0;
            m_Random = new Random();

            StartOver();
            m_MeshAlpha = 0.0f;

            m_MenuMode = false;
            base.DoInit();
        }

		public void Exit()
		{
            GameStateMenu menu = new GameStateMenu();
            GameStateGreenFront front = new GameStateGreenFront();
            // GameStateStackRequest is a struct (it is filled without new), so reusing R for the
            // second command leaves the copy already queued unchanged.
            GameStateStackRequest R;

            // Clears the stack to the front screen, then pushes the menu, so the menu sits on top
            // with the front state beneath it.
            R.State = front;
            R.Action = GameStateAction.ClearAndPush;   
            GameStateStack.GetInstance().AddCommand(R);

            R.State = menu;
            R.Action = GameStateAction.Push;
            GameStateStack.GetInstance().AddCommand(R);
		}
		
        protected override void StartMusic()
        {
            AudioManager.GetInstance().StartMusic("Tutorial");
            AudioManager.GetInstance().SetMusicDepth(0.0f);
            AudioManager.GetInstance().SetMusicPitch(1.0f);
        }

        public void SeedCars()
        {
            Random R = new Random();
            m_WorldList[0].SeedGraphLink(4,0,10, R);
        }

        public void SetDesiredCamera(Vector2 Centre, float Height)
        {
            m_WorldList[0].CameraDesiredCentre = Centre;
            m_WorldList[0].CameraDesiredHeight = Height;
        }

        /// <summary>
        /// Switches the light at NodeID up to four times until its facing is within about 45
        /// degrees of Direction (a dot above 0.71, for unit vectors). For example, a light facing
        /// (0, 1) with Direction (1, 0) gives dot 0, so it switches and checks again; a light
        /// already facing (1, 0) is left alone. The facing after the fourth switch is not checked,
        /// and an unknown node ID does nothing.
        /// </summary>
        public void SetLight(int NodeID, Vector2 Direction)
        {
            GameGraph.TrafficLight L = m_WorldList[0].TrafficManager.GetLightByNodeID(NodeID);
            if (L != null) {
                float Tolerance = 0.71f;        //45degs
                for (int Attempt = 0; Attempt < 4; Attempt++)
                {
                    float Dot = Vector2.Dot(L.Direction(), Direction);
                    if (Dot > Tolerance)
                        return;

                    L.SwitchLights();
                }
            }
        }

        void StartOver()
        {
            StartMusic();

            //Get references to world
            GameWorld World = m_WorldList[0];

            // No car is released before the 8-second spawn timer finishes.
            m_StateTimer = new Timer(5.0f);
            m_SpawnTimer = new Timer(8.0f);
            m_InitialTimer = new Timer(15.0f+2.0f);

            // These camera values match the SCSetCamera defaults: origin centre at height 2.
            World.CameraPos = new Vector3(0.0f, 2.0f, 0.0f);
            World.CameraDesiredCentre = new Vector2(0.0f, 0.0f);
            World.CameraDesiredHeight = 2.0f;
        }

        protected override void UpdateControls()
        {
            // Back plays a rejection tick and queues the return to the front menu. Base controls
            // still update this frame.
            if (InputManager.GetInstance().DirectPadStateMaster().JustPressed(Buttons.Back))
            {
                AudioManager.GetInstance().PlayFX("TickNo");
                Exit();
            }

            base.UpdateControls();
        }

        protected override void DoUpdate(float fDeltaTime)
        {
            GameWorld World = m_WorldList[0];
            m_StateTimer.Update(fDeltaTime);
            m_SpawnTimer.Update(fDeltaTime);
            m_InitialTimer.Update(fDeltaTime);

            // After the first release the timer is replaced with a 1.5 s one. So SetSpawn(3) after
            // the opening 8 s releases one car on the next update, then one 1.5 s later and one 3
            // s later.
            if (m_SpawnTimer.IsFinished() && m_SpawnCars>0)
            {
                m_SpawnCars--;

                float Wait = 1.5f;
                m_SpawnTimer = new Timer(Wait);
                World.SpawnToQueue();
            }

            // Runs every frame, not only when a car was queued.
            World.SpawnFlush(m_Random);

            m_SaturationTarget = 1.0f;

            // Near the end of play, saturation follows the remaining end time. T = 4 gives 0.4, a
            // T of 10 or more keeps 1, and an end condition with T at or below 0 gives 0.
            float T = m_WorldList[0].EndGameTime();
            if (T > 0 || m_WorldList[0].EndGameCondition())
            {
                m_SaturationTarget = T / 10.0f;
                m_SaturationTarget = MathHelper.Clamp(m_SaturationTarget, 0.0f, 1.0f);
            }

            m_HudPage.Update(fDeltaTime);

            // Commands such as Spawn that the script issues here are picked up by the spawn check
            // on the next update.
            m_Script.Update(fDeltaTime);

            base.DoUpdate(fDeltaTime);
        }

        public override void Draw()
        {
            base.Draw();
            // The HUD is drawn over the base scene before the bloom pass runs.
            m_SpriteBatch.Begin();
            m_HudPage.Draw(m_SpriteBatch, 1.0f);
            m_SpriteBatch.End();
			
	            // Bloom pass: bright parts go to HalfA, are blurred in QuarterA, and are added over a
	            // copy of the resolved scene, which is then copied back into Main.
	            RenderTarget2D Scene = RenderTargetManager.GetInstance().Target(RT.Main);
	            RenderTarget2D SceneSwap = RenderTargetManager.GetInstance().Target(RT.HalfA);

    	        m_Graphics.GraphicsDevice.SetRenderTarget(0, SceneSwap);
            	m_Graphics.GraphicsDevice.Clear(Color.Black);
	            m_Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
    	        m_WorldList[0].DrawBloom(m_Graphics.GraphicsDevice, m_Paused, true);
        	    m_SpriteBatch.Begin();
            	m_WorldList[0].DrawBloomSprites(m_SpriteBatch, true);
            	m_SpriteBatch.End();

            RenderTarget2D Blur = RenderTargetManager.GetInstance().Target(RT.QuarterA);
            RenderTarget2D BlurSwap = RenderTargetManager.GetInstance().Target(RT.QuarterB);
            RenderTarget2D BlurMip2 = RenderTargetManager.GetInstance().Target(RT.RT0);

            // ImageCopy reads m_Blend, so the mode is set before each copy: None overwrites, while
            // Additive adds the blurred highlights on top.
            m_PostProcess.m_Blend = SpriteBlendMode.None;
            m_PostProcess.ImageCopy(SceneSwap, Blur, Color.White);
            // Two blur passes through the swap target widen the glow.
            m_PostProcess.Blur2(Blur, BlurSwap, 2.2f, 1.0f);
            m_PostProcess.Blur2(Blur, BlurSwap, 2.2f, 1.0f);

            m_PostProcess.m_Blend = SpriteBlendMode.None;
            // HalfA is reused for the scene copy once its highlights are already in the blur
            // target.
            m_PostProcess.ImageCopy(Scene, SceneSwap, Color.White);

            m_PostProcess.m_Blend = SpriteBlendMode.Additive;
            m_PostProcess.ImageCopy(Blur, SceneSwap, Color.White);

            m_PostProcess.m_Blend = SpriteBlendMode.None;
            m_PostProcess.ImageCopy(SceneSwap, Scene, Color.White);
        }
    }

    /// <summary>
    /// Waits a set time, one second unless the Time property gives another. m_Finished follows the
    /// timer.
    /// </summary>
    class SCWait: SimpleScriptComm 
    {
        protected Timer m_Timer;

        public SCWait()  
        {
            m_Sync = true;
            m_Timer = new Timer(1.0f);
        }

        public override void Load(PropertyNode ParentNode)
        {
            PropertyNode P = ParentNode.FindChildByName("Time");
            if (P != null) 
            {
                m_Timer = new Timer(P.GetFloat());
            }

            base.Load(ParentNode);
        }

        public override void Update(float fDeltaTime)
        {
            m_Timer.Update(fDeltaTime);
            m_Finished = m_Timer.IsFinished();
            base.Update(fDeltaTime);
        }
    }
    /// <summary>
    /// Fades a named HUD group in or out over the wait's Time. Setup enables the group and starts
    /// its alpha at 0 for a fade in or 1 for a fade out.
    /// </summary>
    class SCHudFade : SCWait
    {
        string m_GroupName;
        bool m_FadeIn;
        LorvoTec.Hud.HudGroupUtil m_Util;

        public SCHudFade() {
            // Unlike the plain wait, this command clears m_Sync.
            m_Sync = false;
            m_FadeIn = false;
        }

        public override void Load(PropertyNode ParentNode) {
            PropertyNode S = ParentNode.FindChildByName("GroupName");
            if (S != null) {
                m_GroupName = S.GetString();
            }
            S = ParentNode.FindChildByName("FadeIn");
            if (S != null) {
                m_FadeIn = S.GetBool();
            }
            base.Load(ParentNode);
        }

        public override void Setup(SimpleScript Context) {
            GameStateGreenTutorial State = (GameStateGreenTutorial)Context.ContextData;
            LorvoTec.Hud.HudPage Page = State.GetHudPage();
            m_Util = new LorvoTec.Hud.HudGroupUtil(Page, m_GroupName, "");
            m_Util.Enabled = true;
            m_Util.Alpha = m_FadeIn ? 0.0f : 1.0f;
            base.Setup(Context);
        }

        public override void Cleanup() {
            if (m_Util != null) {
                // A fade out leaves the group disabled when the command ends, while a fade in
                // leaves it shown.
                m_Util.Enabled = m_FadeIn;
            }
            base.Cleanup();
        }

        public override void Update(float fDeltaTime) {
            base.Update(fDeltaTime);
            // In a fade out, a Progress of 0.25 gives alpha 0.75.
            float P = m_Timer.Progress();
            if (!m_FadeIn) {
                P = 1.0f - P;
            }
            if (m_Util != null) {
                m_Util.Alpha = P;
            }
        }
    }
    /// <summary>
    /// Blocks until a named condition holds. An unrecognised or missing Condition never sets
    /// m_Finished.
    /// </summary>
    class SCWaitFor : SimpleScriptComm
    {
        string m_Condition;
        GameStateGreenTutorial m_Tutorial;  //Used with cond
        int m_Data;
        public SCWaitFor()
        {
            m_Sync = true;
        }

        public override void Load(PropertyNode ParentNode)
        {
            PropertyNode P = ParentNode.FindChildByName("Condition");
            if (P != null)
            {
                m_Condition = P.GetString();
            }

            P = ParentNode.FindChildByName("Data");
            if (P != null)
            {
                m_Data = P.GetInt();
            }
        }

        public override void Setup(SimpleScript Context)
        {
            m_Tutorial = (GameStateGreenTutorial)Context.ContextData;
            if (m_Condition == "LightSwitch")
            {
                // For LightSwitch, the script's Data is replaced by a snapshot of the global
                // switch count, so only switches after Setup count.
                m_Data = TrafficLight.TotalSwitchCount;
            }

            base.Setup(Context);
        }

        public override void Update(float fDeltaTime)
        {
            bool Go = false;
            
            if (m_Condition == "LightSwitch")
            {
                int LightDelta = TrafficLight.TotalSwitchCount - m_Data;
                // Needs at least three switches since Setup. For example, a count of 12 at Setup
                // finishes once the count reaches 15.
                if (LightDelta > 2)
                {
                    Go = true;
                }
            }

            if (m_Condition == "ButtonA")
            {
                if (InputManager.GetInstance().DirectPadStateMaster().JustPressed(Buttons.A))
                {
                    Go = true;
                }
            }

            if (m_Condition == "CarsExit")
            {
                // Compares the total of scored cars with Data, so cars scored before this command
                // started also count.
                if (m_Tutorial.ScoredCars() >= m_Data)
                {
                    Go = true;
                }
            }

            if (Go)
            {
                m_Finished = true;
            }

            base.Update(fDeltaTime);
        }
    }
    /// <summary>
    /// Performs one named action in Setup and finishes at once. An unrecognised State does nothing
    /// but finish.
    /// </summary>
    class SCSetState: SimpleScriptComm
    {
        string m_State;
        int m_Value;

        public SCSetState()
        {
            m_State = "";
            m_Value = 0;
            m_Sync = true;
        }

        public override void Load(PropertyNode ParentNode)
        {
            PropertyNode P = ParentNode.FindChildByName("State");
            if (P != null)
            {
                m_State = P.GetString();
            }

            P = ParentNode.FindChildByName("Value");
            if (P != null)
            {
                m_Value = P.GetInt();
            }
        }

        public override void Setup(SimpleScript Context)
        {
            GameStateGreenTutorial State = (GameStateGreenTutorial)Context.ContextData;

            if (m_State == "PlayerEnable")
            {
                // Any Value other than 1 disables the player, and the flag is static on
                // TrafficLightManager.
                TrafficLightManager.PlayerEnabled = (m_Value == 1);
            }
            if (m_State == "SeedCars")
            {
                State.SeedCars();
            }
            if (m_State == "Spawn")
            {
                // DoUpdate's spawn check then releases the cars, spaced 1.5 s apart after the
                // first.
                State.SetSpawn(m_Value);
            }
            if (m_State == "ExitTutorial")
            {
                // Only queues stack commands, so the tutorial keeps running until the stack acts
                // on them.
                State.Exit();
            }

            base.Setup(Context);
            m_Finished = true;
        }
    }
    /// <summary>
    /// Sets only the desired centre and height. The defaults match the camera that StartOver sets.
    /// </summary>
    class SCSetCamera : SimpleScriptComm
    {
        Vector2 m_Centre;
        float m_Height;

        public SCSetCamera()
        {
            m_Height = 2.0f;
            m_Centre = new Vector2(0.0f, 0.0f);
        }

        public override void Load(PropertyNode ParentNode)
        {
            PropertyNode P = ParentNode.FindChildByName("Centre");
            if (P != null)
            {
                m_Centre = P.GetVector2();
            }

            P = ParentNode.FindChildByName("Height");
            if (P != null)
            {
                m_Height = P.GetFloat();
            }
        }

        public override void Setup(SimpleScript Context)
        {
            GameStateGreenTutorial State = (GameStateGreenTutorial)Context.ContextData;

            State.SetDesiredCamera(m_Centre, m_Height);

            base.Setup(Context);
            m_Finished = true;
        }
    }

    /// <summary>
    /// Plays the Cue once in Setup and finishes immediately without waiting for the sound to end.
    /// </summary>
    class SCPlaySound : SimpleScriptComm
    {
        string m_SoundCue;

        public SCPlaySound()
        {
            m_SoundCue = "";
        }

        public override void Load(PropertyNode ParentNode)
        {
            PropertyNode P = ParentNode.FindChildByName("Cue");
            if (P != null)
            {
                m_SoundCue = P.GetString();
            }
        }

        public override void Setup(SimpleScript Context)
        {
            AudioManager.GetInstance().PlayFX(m_SoundCue);
            base.Setup(Context);
            m_Finished = true;
        }
    }

    /// <summary>
    /// Asks the tutorial state to turn the light at NodeID toward Direction, then finishes at once.
    /// The defaults are node 0 and +X.
    /// </summary>
    class SCSetLight : SimpleScriptComm
    {
        Vector2 m_Direction;
        int m_NodeID;

        public SCSetLight()
        {
            m_Direction = new Vector2(1.0f, 0.0f);
            m_NodeID = 0;
        }

        public override void Load(PropertyNode ParentNode)
        {
            PropertyNode P = ParentNode.FindChildByName("NodeID");
            if (P != null)
            {
                m_NodeID = P.GetInt();
            }
            P = ParentNode.FindChildByName("Direction");
            if (P != null)
            {
                m_Direction = P.GetVector2();
            }
        }

        public override void Setup(SimpleScript Context)
        {
            GameStateGreenTutorial State = (GameStateGreenTutorial)Context.ContextData;

            State.SetLight(m_NodeID, m_Direction); 

            base.Setup(Context);
            m_Finished = true;
        }
    }

}
