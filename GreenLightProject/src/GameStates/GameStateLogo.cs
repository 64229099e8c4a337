/*
 * Plays the startup logo sequence over about 12 seconds, then replaces the whole state stack with
 * the front screen and the title screen on top. Update advances a main timer that drives the music
 * start, the text fade-in, the shader advance and the blur origin. A second 2-second timer runs in
 * the last sixth of the sequence and fades everything out. Draw builds the image in offscreen
 * targets from two renders of the HUD page through the logo shader, blurred copies of the first
 * render, and an unblended final copy to the backbuffer.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using LorvoTec;
using LorvoTec.Hud;
using GreenLightProject.GameStates;
using System.IO.IsolatedStorage;

namespace GreenLightProject.GameStates
{
    class GameStateLogo : GameStateBase
    {
		SpriteBatch				m_SpriteBatch;
        PostProcess				m_PostProcess;
        Effect					m_Shader;
        Timer       m_Timer;
        Timer       m_FadeTimer;
        Texture2D   m_BaseTexture;
		Texture2D				m_NoiseTexture;
		HudPage					m_HudPage;
		HudGroupUtil			m_TextUtil;
		bool					m_MusicStarted;

        protected override void DoInit()
        {
           	GamerHelper.SetPresence((GamerPresenceMode)56);
            m_MusicStarted		= false;
			m_SpriteBatch		= new SpriteBatch( m_Graphics.GraphicsDevice );
            m_PostProcess = new PostProcess();
            m_PostProcess.Initialise(m_Content, m_Graphics, m_Graphics.GraphicsDevice.Viewport);
            // The main timer lasts 12 seconds. Progress above 0.8333 (10 s) starts the 2-second
            // fade, so the fade ends at about 12 s.
            m_Timer = new Timer( 2 * 6 );
            m_FadeTimer = new Timer( 2.0f );
            m_Shader = ShaderManager.GetInstance().Shader("Shaders\\Logo");
            m_BaseTexture = TextureManager.GetInstance().Texture("Textures\\glplogo");
			m_NoiseTexture = TextureManager.GetInstance().Texture("Textures\\NoiseMask");

			PropertyDoc	Doc	= PropertyDocCache.GetInstance().PropertyDoc( "Data\\HudPages\\LogoHud" );
			m_HudPage		= HudPage.LoadFromDoc( Doc );
			m_HudPage.ResetItems();
			

			HudPanel		P			= (HudPanel)m_HudPage.FindItemByName("Logo");	
			P.SetShader( m_Shader );	

			m_TextUtil						= new HudGroupUtil( m_HudPage, "Text", "" );
			m_TextUtil.Alpha				= 0;
        }


		public override void Update( float fDeltaTime )
		{
			// While a storage error is shown or a device is awaited, the intro pauses.
			if ( StorageManager.GetInstance().State == StorageState.NoStorageError
				|| StorageManager.GetInstance().State == StorageState.Wait )
				return;

            m_Timer.Update( fDeltaTime );

			if ( m_Timer.Progress() > 0.8333f )
			{
				m_FadeTimer.Update( fDeltaTime );
			}

			float TimeForText		= 0.625f;

			// Text alpha rises linearly from 0 at progress 0.625 to 1 at progress 1. For example,
			// progress 0.8125 gives 0.1875 / 0.375 = 0.5.
			if ( m_Timer.Progress() > TimeForText )
				m_TextUtil.Alpha    = (m_Timer.Progress()-TimeForText)/(1 - TimeForText);

			// Logo music starts once, after progress passes 0.1 (about 1.2 s), and the flag stops
			// it from restarting.
			if ( !m_MusicStarted  && m_Timer.Progress() > 0.1f)
			{
				AudioManager.GetInstance().StartLogo("Logo");
				m_MusicStarted		= true;
			}

			if ( m_FadeTimer.IsFinished() )
			{
				// ClearAndPush empties the stack and leaves the front screen at the bottom. The
				// title is pushed above it, so it shows first.
				AudioManager.GetInstance().WaitForBanks();
                GameStateStackRequest r;
				r.State         = new GameStateGreenFront();
                r.Action        = GameStateAction.ClearAndPush;
                GameStateStack.GetInstance().AddCommand(r);
                r.State         = new GameStateTitle();
                r.Action        = GameStateAction.Push;
                GameStateStack.GetInstance().AddCommand(r);

			}

            
		}


		void DoDraw(float Alpha)
		{
			// AdvanceRange.x is min(progress × 1.3, 1) − 0.2. For example, progress 0.5 gives 0.65
			// − 0.2 = 0.45, and the value reaches its cap of 0.8 at progress of about 0.77.
			m_Shader.Parameters["TextureMap"].SetValue( m_NoiseTexture );
			float Retard		= 0.2f;
			float Time			= m_Timer.Progress()*1.3f;
			Time				= MathsHelp.Min( Time, 1.0f );
			Time				-= Retard;
			Vector4	V			= new Vector4( Time, 0.2f, 0, 0 );
			m_Shader.Parameters["AdvanceRange"].SetValue( V);

			m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

			m_HudPage.Draw( m_SpriteBatch, Alpha );

			m_SpriteBatch.End();
		}

		public override void	Draw()
		{
			RenderTarget2D Backbuffer = RenderTargetManager.GetInstance().Target(RT.Main);
			RenderTarget2D RT0 = RenderTargetManager.GetInstance().Target(RT.RT0);
			RenderTarget2D RT1 = RenderTargetManager.GetInstance().Target(RT.RT1);
			RenderTarget2D RT2 = RenderTargetManager.GetInstance().Target(RT.RT2);
			RenderTarget2D RT3 = RenderTargetManager.GetInstance().Target(RT.RT3);


			m_Graphics.GraphicsDevice.SetRenderTarget( 0, RT0 );
			m_Graphics.GraphicsDevice.Clear( Color.Black );

			// Alpha drops from 1 to 0 as the fade timer runs, and every layer below is scaled by
			// it.
			float Alpha			= 1 - m_FadeTimer.Progress();
			DoDraw( Alpha );

			m_PostProcess.m_Blend					= SpriteBlendMode.None;
			// The first render is kept in RT1. Four radial blurs of increasing strength ping-pong
			// through RT2 and RT3 and end in RT3. Their origin y moves from 0.1 to 1.1 as the main
			// timer runs.
			m_PostProcess.ImageCopy( RT0, RT1, Color.White );
			Vector2 Origin		        = new Vector2(0.5f, 0.1f+ m_Timer.Progress()*1 );
			m_PostProcess.RadialBlur( RT1, RT2, 2.5f, 1f, Origin);
			m_PostProcess.RadialBlur( RT2, RT3, 3.0f, 1f, Origin);
			m_PostProcess.RadialBlur( RT3, RT2, 4.5f, 1f, Origin);
			m_PostProcess.RadialBlur( RT2, RT3, 6.5f, 1f, Origin);
            
			// Blur2 on RT1 uses RT2 as the second target, and its strength grows from 2.2 to 3.2
			// as the fade progresses.
			m_PostProcess.Blur2( RT1, RT2, 2.2f + (1-Alpha), 1f );
			m_PostProcess.Blur2( RT1, RT2, 2.2f + (1-Alpha), 1f );

			m_Graphics.GraphicsDevice.SetRenderTarget( 0, RT0 );
			m_Graphics.GraphicsDevice.Clear( Color.Black );

			// The second, sharp render is faded in by timer progress, so early frames show mostly
			// the blurred layers.
			float Alpha2		= m_Timer.Progress() * Alpha;
			DoDraw( Alpha2 );

			m_PostProcess.m_Blend					= SpriteBlendMode.Additive;
			// The blurred copy is added with an alpha of 1 − Alpha2, so it fades out as the sharp
			// logo comes in. The radial blur in RT3 is then added at full strength.
			m_PostProcess.ImageCopy( RT1, RT0, new Color( 1,1,1,1f-Alpha2 ) );
			m_PostProcess.ImageCopy( RT3, RT0, Color.White );

			m_PostProcess.m_Blend						= SpriteBlendMode.None;
			m_PostProcess.ImageCopy( RT0, Backbuffer, Color.White );
		

        }
	}
}
