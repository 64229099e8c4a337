/*
 * Shows the achievements screen: a 4-by-3 grid of point icons, the master player's picture and
 * name, and a detail panel for the selected achievement. DoInit loads the HUD layout and collects
 * the twelve icon panels in order. Update moves the selection with the D-pad and refreshes the
 * detail text every frame. Draw renders the page, then renders the selected icon alone into an
 * offscreen target, blurs it and adds it over the backbuffer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using LorvoTec;
using GreenLightProject.GameStates;
using Microsoft.Xna.Framework.Content;
using LorvoTec.Hud;

namespace GreenLightProject.GameStates
{
    class GameStateAchievements : GameStateBase
    {
		/// <summary>
		/// Number of icons per grid row. The grid has three rows, so indices run from 0 to 11 and
		/// row = index / 4.
		/// </summary>
		private const int MaxAchItems = 4;

		protected override void DoInit()
		{
            GamerHelper.SetPresence((GamerPresenceMode)38);
            m_PostProcess = new PostProcess();
            m_PostProcess.Initialise(m_Content, m_Graphics, m_Graphics.GraphicsDevice.Viewport);
			m_SpriteBatch	= new SpriteBatch( m_Graphics.GraphicsDevice );
			PropertyDoc	Doc	= PropertyDocCache.GetInstance().PropertyDoc( "Data\\HudPages\\LicenseHudLayout" );
			m_HudPage		= HudPage.LoadFromDoc( Doc );
			m_HudPage.ResetItems();

            PlayerProfile P					= PlayerProfileManager.GetInstance().Profile( InputManager.GetInstance().MasterIndex() );
			HudPanel Picture				= (HudPanel)m_HudPage.FindItemByName( "Picture" );
			Picture.SetTexture( P.Icon );
			Picture							= (HudPanel)m_HudPage.FindItemByName( "PictureSmall" );
			Picture.SetTexture( P.Icon );
			HudText Name					= (HudText)m_HudPage.FindItemByName( "PlayerName" );
			Name.Text						= P.Name;


			// Detail group rooted at "Ach0". Its own text receives the achievement name, and its
			// "AchDesc" and "AchProgress" children are looked up on each update.
			m_AchDetail = new HudGroupUtil( m_HudPage, "Ach0", "AchName" );

			// Panels named icon_point1 to icon_point12 are added in order, so list index i matches
			// achievement List[i] and the grid position i.
			for ( int i = 0; i < MaxAchItems*3; i ++ )
			{
				HudPanel p = (HudPanel)m_HudPage.FindItemByName( "icon_point" + ( i + 1 ) );
				m_AchIcons.Add( p );
			}

			UpdatePointIcons();

			m_HudPage.SetInputIndex( InputManager.GetInstance().MasterIndex() );
		}
		public override void Update( float fDeltaTime )
		{
			if ( GameStateStack.GetInstance().IsTop( this ) )
			{
				m_HudPage.Update( fDeltaTime );
				InputPlayer	Input	= InputManager.GetInstance().DirectPadStateMaster();

				// B queues a pop of this state and then a push of the menu, so the menu replaces
				// this screen rather than stacking above it.
				if ( Input.JustPressed( Buttons.B ) )
				{
					AudioManager.GetInstance().PlayFX( "TickNo" );
					GameStateBase	G	= new GameStateMenu();
					GameStateStackRequest	r;
					r.State				= null;
					r.Action			= GameStateAction.Pop;
					GameStateStack.GetInstance().AddCommand( r );
					r.State				= G;
					r.Action			= GameStateAction.Push;
					GameStateStack.GetInstance().AddCommand( r );
				}

				// Reset needs X pressed while Back is held. The icons are refreshed at once so the
				// grid shows the cleared state.
				if ( Input.JustPressed(Buttons.X) && Input.CurState.IsButtonDown(Buttons.Back))
				{
					AudioManager.GetInstance().PlayFX("Score10");

					Achievements.GetInstance().Reset();
					UpdatePointIcons();
				}

				InputHelperDPad	DPad	= new InputHelperDPad();
				DPad.Update( Input );
				// Down adds a row and is undone if it leaves the grid: for example 9 + 4 = 13,
				// which is 12 or more, so the selection goes back to 9.
				if ( DPad.m_Down )
				{
					m_Selected			+= MaxAchItems;
					if ( m_Selected >= MaxAchItems*3 )
						m_Selected -= MaxAchItems;
					AudioManager.GetInstance().PlayFX("TickYes");
				}

				if ( DPad.m_Up )
				{
					m_Selected			-= MaxAchItems;
					if ( m_Selected < 0 )
						m_Selected += MaxAchItems;
					AudioManager.GetInstance().PlayFX("TickYes");
				}

				// Right moves one column, but landing on a multiple of 4 means it wrapped into the
				// next row, so it steps back. For example 3 goes to 4 and then back to 3.
				if ( DPad.m_Right )
				{
					m_Selected			+= 1;
					if ( m_Selected % MaxAchItems == 0 )
						m_Selected--;
					AudioManager.GetInstance().PlayFX("TickYes");
				}

				// Left is clamped at 0. If the new index ends a row (index % 4 == 3), it came from
				// the start of the next row and is moved forward again. For example 4 goes to 3
				// and then back to 4.
				if ( DPad.m_Left )
				{
					m_Selected			-= 1;
					if ( m_Selected < 0 )
						m_Selected	= 0;

					if ( m_Selected % MaxAchItems + 1 == MaxAchItems )
						m_Selected ++;
					AudioManager.GetInstance().PlayFX("TickYes");
				}
			}

			// Runs even when another state is on top, so the detail panel always tracks
			// m_Selected.
			Achievement	A		= Achievements.GetInstance().List[m_Selected];
			m_AchDetail.Text	= A.Name;
			HudText D			= (HudText)m_AchDetail.GetItem("AchDesc");
			D.Text				= A.Description;
			HudText Prog		= (HudText)m_AchDetail.GetItem("AchProgress");
			// The progress line is formatted as "Progress/ProgressMax", for example "3/10", and
			// hidden for achievements without progress.
			if ( A.HasProgress )
			{
				StringFormat	F	= Prog.GetFormat();
				F.Reset();
				F.AddFormatInt( A.Progress, -1 );
				F.AddFormatString( "/" );
				F.AddFormatInt( A.ProgressMax, -1 );
				Prog.Enabled		= true;
			} else
			{
				Prog.Enabled		= false;
			}
		}
		/// <summary>
		/// Picks one quarter-width slice of each icon texture. 0–0.25 marks a ticked achievement,
		/// 0.25–0.5 an unticked one with no progress, and 0.5–0.75 an unticked one whose progress
		/// is above zero.
		/// </summary>
		private void UpdatePointIcons()
		{
			for ( int i = 0; i < MaxAchItems*3; i++ )
			{
				Achievement	A		= Achievements.GetInstance().List[i];
				Vector2		UV0		= new Vector2( 0, 0 );
				Vector2		UV1		= new Vector2( 0.25f, 1f );

				if ( !A.Tick )
				{
					UV0.X			+= 0.25f;
					UV1.X			+= 0.25f;
					if ( A.HasProgress && A.Progress > 0 )
					{
						UV0.X		+= 0.25f;
						UV1.X		+= 0.25f;
					}
				}

				m_AchIcons[i].SetUVs( UV0, UV1 );
			}
		}

		public override void	Draw()
		{
			m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			m_HudPage.Draw( m_SpriteBatch, 1.0f );
            m_SpriteBatch.End();

            RenderTarget2D Backbuffer = RenderTargetManager.GetInstance().Target(RT.Main);
            RenderTarget2D rt0 = RenderTargetManager.GetInstance().Target(RT.RT0);
            RenderTarget2D rt1 = RenderTargetManager.GetInstance().Target(RT.RT1);
            RenderTarget2D rt2 = RenderTargetManager.GetInstance().Target(RT.RT2);

			// Only the selected icon is drawn into the cleared black RT0, so only that icon gets
			// the blur below.
			m_Graphics.GraphicsDevice.SetRenderTarget( 0, rt0 );
			m_Graphics.GraphicsDevice.Clear( Color.Black );
			m_Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

			m_SpriteBatch.Begin();

			m_AchIcons[m_Selected].Draw(m_SpriteBatch, 1.0f);

			m_SpriteBatch.End();

			// The icon is copied to RT1 and blurred twice with Blur2, with RT2 as the second
			// target.
			m_PostProcess.ImageCopy(rt0, rt1, Color.White);
			m_PostProcess.Blur2(rt1, rt2, 1.2f, 1f);
			m_PostProcess.Blur2(rt1, rt2, 1.5f, 0.8f);

			// The backbuffer is copied unblended into RT0 and the blurred icon is added on top.
			// The result is copied back unblended, so the icon gets an additive halo over the
			// finished HUD.
			m_PostProcess.m_Blend = SpriteBlendMode.None;
			m_PostProcess.ImageCopy(Backbuffer, rt0, Color.White);
			m_PostProcess.m_Blend = SpriteBlendMode.Additive;
			m_PostProcess.ImageCopy(rt1, rt0, Color.White);
			m_PostProcess.m_Blend = SpriteBlendMode.None;
			m_PostProcess.ImageCopy(rt0, Backbuffer, Color.White);
		}

		HudPage							m_HudPage;
        PostProcess m_PostProcess;
		int								m_Selected;
		List<HudPanel>					m_AchIcons;
		SpriteBatch						m_SpriteBatch;
		HudGroupUtil					m_AchDetail;

        public GameStateAchievements()
        {
            m_AchIcons = new List<HudPanel>(MaxAchItems * 3);

            m_Selected		= 0;

        }

    }
}
