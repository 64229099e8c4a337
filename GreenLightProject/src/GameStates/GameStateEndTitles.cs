/*
 * Plays the end titles as a sequence of HUD pages drawn under a fixed end-screen page. DoInit
 * loads the page list, filtered by trial status, and then starts the first page. Each time the
 * title timer finishes, Update moves the current page through fade-in, sustain and fade-out, and
 * Draw turns that state into an alpha for each page. Pages marked Keep stay on screen while the
 * next one fades in. The state asks the stack to exit when the list runs out, or when the player
 * presses A outside trial.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LorvoTec;
using LorvoTec.Hud;

namespace GreenLightProject.GameStates
{
	class TitlePageEntry
	{
		public HudPage HudPage;
		public string PageLayout;

		public float InTime;
		public float SustainTime;
		public float OutTime;

		/// <summary>
		/// When true, the page stays drawn after its sustain, and the next page is stacked on top
		/// instead of this one fading out.
		/// </summary>
		public bool Keep;

		public TitlePageEntry()
		{ }

		/// <summary>
		/// Defaults applied before Load, so a page with no timing nodes gets InTime 1, SustainTime
		/// 2 and OutTime 1.
		/// </summary>
		public void Init()
		{
			InTime = 1.0f;
			OutTime = 1.0f;
			SustainTime = 2.0f;
			Keep = false;
		}

		public void Load(PropertyNode Parent)
		{
			PropertyNode Node = Parent.FindChildByName("Layout");
			if(Node != null)
				PageLayout = Node.GetString();

			Node = Parent.FindChildByName("SustainTime");
			if(Node != null)
				SustainTime = Node.GetFloat();

			// A single FadeTime drives both fades, so FadeTime 0.5 sets both InTime and OutTime to
			// 0.5.
			Node = Parent.FindChildByName("FadeTime");
			if(Node != null)
			{
				InTime = Node.GetFloat();
				OutTime = InTime;
			}

			Node = Parent.FindChildByName("Keep");
			if(Node != null)
				Keep = Node.GetBool();
		}
	}

	class GameStateEndTitles : GameStateBase
	{
		SpriteBatch m_SpriteBatch;
		List<TitlePageEntry> m_TitleList;
		List<TitlePageEntry> m_CurrentTitles;
		int m_CurrentTitleCount;
		FrontTitleState m_TitleState;
		Timer m_TitleTimer;
		HudPage m_HudPage;
		Timer m_StateTimer;
		/// <summary>
		/// Trial status captured at DoInit; Update compares against it to notice a change during
		/// the titles.
		/// </summary>
		bool m_Trial;

		public GameStateEndTitles()
		{
			m_TitleList = new List<TitlePageEntry>();
			m_CurrentTitles = new List<TitlePageEntry>();
			m_CurrentTitleCount = 0;

			m_StateTimer = new Timer(10);
		}

		protected override void DoInit()
		{
   			GamerHelper.SetPresence(GamerPresenceMode.WatchingCredits);

			m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);
			
			// Load Hud Page
			PropertyDoc Doc = PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\EndScreenLayout");
			m_HudPage = HudPage.LoadFromDoc(Doc);
			m_HudPage.ResetItems();
			m_Trial = GameProgress.GetInstance().IsTrial();

			UpdateBButton();

			m_HudPage.SetInputIndex(InputManager.GetInstance().MasterIndex());

			TitleLoad();
			TitleStateIn(true);
		}
		
		/// <summary>
		/// The 'trial' group shows only in demo builds where the master profile can purchase, and
		/// the 'continue' group shows only outside trial. Update re-runs this when profiles change.
		/// </summary>
		private void UpdateBButton()
		{
			bool Demo = false;
			if(GameProgress.GetInstance().IsDemo())
			{
				PlayerProfile Profile = PlayerProfileManager.GetInstance().Profile(InputManager.GetInstance().MasterIndex());
				Demo = Profile.CanPurchase;
			}

			HudGroupUtil DemoGroup = new HudGroupUtil(m_HudPage, "trial", "");
			DemoGroup.Enabled = Demo;

			HudGroupUtil BackGroup = new HudGroupUtil(m_HudPage, "continue", "");
			BackGroup.Enabled = !GameProgress.GetInstance().IsTrial();
		}

		/// <summary>
		/// Queues two commands: clear the stack down to a new front state, then push the menu on
		/// top of it.
		/// </summary>
		private void BackToMenu()
		{
			GameStateStackRequest Request = new GameStateStackRequest();
			Request.State = new GameStateGreenFront();
			Request.Action = GameStateAction.ClearAndPush;
			GameStateStack.GetInstance().AddCommand(Request);

			Request = new GameStateStackRequest();
			Request.State = new GameStateMenu();
			Request.Action = GameStateAction.Push;
			GameStateStack.GetInstance().AddCommand(Request);
		}
		
		public override void Update(float fDeltaTime)
		{
			if(PlayerProfileManager.GetInstance().HasChanged)
			{
				UpdateBButton();
			}
			
			// If trial status has changed since DoInit, the titles end and the player returns to
			// the menu with the success sound.
			if(m_Trial != GameProgress.GetInstance().IsTrial())
			{
				AudioManager.GetInstance().PlayFX("AmbSuccess");
				BackToMenu();
				return;
			}
			
			InputPlayer Master = InputManager.GetInstance().DirectPadStateMaster();
			m_StateTimer.Update(fDeltaTime);

			m_TitleTimer.Update(fDeltaTime);
			m_HudPage.Update(fDeltaTime);

			bool Finished = m_TitleTimer.IsFinished();

			if(!GameProgress.GetInstance().IsTrial())
			{
				if(Master.JustPressed(Buttons.A))
				{
					GameStateStack.GetInstance().RequestExit = true;
				}
			}

			if(Master.JustPressed(Buttons.B))
			{
				// If the marketplace cannot be shown for lack of privilege, the exception is only
				// logged and the titles keep running.
				try
				{
					Guide.ShowMarketplace((PlayerIndex)InputManager.GetInstance().MasterIndex());
					BackToMenu();
				}
				catch(GamerPrivilegeException e)
				{
					Debug.GetInstance().AddText("ShowMarketPlace exception: " + e.Message);	
				}
			}
			
			// FadeIn leads to Sustain. Sustain leads to stacking the next page if the newest page
			// is Keep, and to FadeOut otherwise. FadeOut clears all shown pages and starts the
			// next one.
			if(Finished)
			{
				switch(m_TitleState)
				{
					case FrontTitleState.FadeIn:
						TitleStateSustain();
						break;
					case FrontTitleState.FadeOut:
						TitleStateIn(true);
						break;
					case FrontTitleState.Sustain:
						if(m_CurrentTitles[m_CurrentTitles.Count-1].Keep)
							TitleStateIn(false);
						else
							TitleStateOut();
						break;
				}
			}
		}
		
		public override void Draw()
		{
			m_SpriteBatch.Begin();
			m_Graphics.GraphicsDevice.Clear(Color.Black);

			m_StateTimer.Progress();

			float CurrentAlpha = 1.0f;
			
			switch(m_TitleState)
			{
				case FrontTitleState.FadeIn:
					CurrentAlpha = m_TitleTimer.Progress();
					break;
				case FrontTitleState.FadeOut:
					CurrentAlpha = 1.0f - m_TitleTimer.Progress();
					break;
			}

			int PageIndex = 0;

			// Only the newest page follows the fade, except during FadeOut when every shown page
			// does; Sustain leaves all pages at 1. Example: with two pages shown and the first
			// kept, FadeIn at Progress 0.25 draws the first at 1 and the second at 0.25.
			foreach(TitlePageEntry Entry in m_CurrentTitles)
			{
				float Alpha = 1.0f;

				if(PageIndex == m_CurrentTitles.Count-1 || m_TitleState == FrontTitleState.FadeOut)
					Alpha = CurrentAlpha;

				PageIndex++;
				Entry.HudPage.Draw(m_SpriteBatch, Alpha);
			}
			
			m_HudPage.Draw(m_SpriteBatch, 1.0f);

			m_SpriteBatch.End();
		}

		/// <summary>
		/// Passing false keeps the pages already shown, so the new one is layered over them. Once
		/// every loaded entry has been used, no page is added and the stack is asked to exit.
		/// </summary>
		private void TitleStateIn(bool Clear)
		{
			if(Clear)
				m_CurrentTitles.Clear();

			if(m_CurrentTitleCount < m_TitleList.Count)
			{
				TitlePageEntry Title = m_TitleList[m_CurrentTitleCount++];
				m_CurrentTitles.Add(Title);

				m_TitleState = FrontTitleState.FadeIn;
				m_TitleTimer = new Timer(Title.InTime);
			}
			else
			{
				GameStateStack.GetInstance().RequestExit = true;
			}
		}

		/// <summary>
		/// Timing comes from the newest page, the one TitleStateIn added when it entered FadeIn.
		/// </summary>
		private void TitleStateSustain()
		{
			m_TitleState = FrontTitleState.Sustain;
			m_TitleTimer = new Timer(m_CurrentTitles[m_CurrentTitles.Count-1].SustainTime);
		
		}
		private void TitleStateOut()
		{
			m_TitleState = FrontTitleState.FadeOut;
			m_TitleTimer = new Timer(m_CurrentTitles[m_CurrentTitles.Count-1].OutTime);
		}

		private void TitleLoad()
		{
			bool Trial = GameProgress.GetInstance().IsTrial();
            
			// UI Stuff -------------------
			PropertyDoc Doc = PropertyDocCache.GetInstance().PropertyDoc("Data\\EndTitles");

			m_TitleList.Clear();

			PropertyNode RootNode = Doc.GetRoot();
			foreach (PropertyNode Child in RootNode.Children())
			{
				TitlePageEntry Entry = new TitlePageEntry();
				Entry.Init();
				Entry.Load(Child);

				bool Valid = false;

				// Grab frontend mode
				PropertyNode ModeNode = Child.FindChildByName("Mode");
				// An entry is added to the list only when Valid stays false. Entries with no Mode
				// node are always added; in trial only those with Mode "Demo" are added, and
				// otherwise only those with Mode "Retail".
				if(ModeNode != null)
				{
					if(Trial)
					{
						if(ModeNode.GetString() != "Demo")
							Valid = true;
					}
					else
					{
						if(ModeNode.GetString() != "Retail")
							Valid = true;
					}
				}

				if(!Valid)
				{
					// Load Hud Page ------------------------
					PropertyDoc Page = PropertyDocCache.GetInstance().PropertyDoc(Entry.PageLayout);
					Entry.HudPage = HudPage.LoadFromDoc(Page);
					Entry.HudPage.ResetItems();
					
					m_TitleList.Add(Entry);
				}
			}
		}
	}
}
