/*
 * Shows a menu page loaded from the layout path given in MenuFile, which defaults to the main
 * menu, and draws it only while the menu is the top state. B leaves any menu, Start leaves any
 * menu except the main one, and a controller disconnect leaves the main menu. Leaving the main
 * menu also pushes the title screen. Opening the main menu clears both parties and ends the input
 * session. An add bar fades by a TimerASR that restarts whenever it finishes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using LorvoTec;
using LorvoTec.Hud;

namespace GreenLightProject.GameStates {
	class GameStateMenu:GameStateBase {
		private static string MainMenu = "Data\\HudPages\\MainMenuLayout";
		private SpriteBatch m_SpriteBatch;
		private System.Random m_Random;
		private string m_MenuFile;
		private LorvoTec.Hud.HudPage m_Page;
		private LorvoTec.Hud.HudGroupUtil m_AddBarUtil;
		private LorvoTec.TimerASR m_AddTimer;
		private bool m_TrialMode;
		private bool m_bTopState;
		private bool m_IsMainMenu;
		private Microsoft.Xna.Framework.Graphics.Effect m_GrayFx;

		/// <summary>
		/// Must be set before DoInit, which loads the page from it.
		/// </summary>
		public string MenuFile { set { m_MenuFile = value; } }

		public GameStateMenu() {
			m_MenuFile = MainMenu;
			m_TrialMode = GameProgress.GetInstance().IsTrial();
			m_bTopState = true;
			m_Random = new Random();
		}

		public override void Shutdown() {
			if (m_Page != null) m_Page.Shutdown();
			m_SpriteBatch.Dispose();
			base.Shutdown();
		}

		/// <summary>
		/// Tints each panel in groups Group0 to Group3 with that group's colour and applies the
		/// sprite shader. Items in these groups must be HudPanel for the foreach cast to succeed.
		/// </summary>
		private void ResetGroupColours() {
			List<HudItem> items;
			for (int i = 0; i < 4; i++) {
				items = m_Page.FindItemsByGroup("Group" + i.ToString());
				foreach (HudPanel panel in items) {
					panel.Colour = new Color(GameGraph.GameProfile.GroupColor(i));
					panel.SetShader(m_GrayFx);
				}
			}
		}

		/// <summary>
		/// The timer's Value drives the add bar's alpha; Update replaces the timer once it
		/// finishes, so the cycle repeats.
		/// </summary>
		private void CreateNewAdd() { 
			m_AddTimer = new LorvoTec.TimerASR(2.0f, 12.0f, 2.0f);
		}

		protected override void DoInit() {
			GamerHelper.SetPresence((GamerPresenceMode)46);
			m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);
			m_GrayFx = LorvoTec.ShaderManager.GetInstance().Shader("Shaders\\GraySprite");
			LorvoTec.PropertyDoc doc = LorvoTec.PropertyDocCache.GetInstance().PropertyDoc(m_MenuFile);
			m_Page = LorvoTec.Hud.HudPage.LoadFromDoc(doc);
			ResetGroupColours();
			m_AddBarUtil = new LorvoTec.Hud.HudGroupUtil(m_Page, "AddBar", "AddBar");
			m_AddBarUtil.Text = "";
			CreateNewAdd();
			m_Page.SetInputIndex(LorvoTec.InputManager.GetInstance().MasterIndex());
			// The main menu is recognised by comparing the path string with MainMenu.
			m_IsMainMenu = m_MenuFile == MainMenu;
			if (m_IsMainMenu) {
				GameStateGreenSurvival.PlayerParty.Clear();
				GameStateGreenSurvivalVS.TeamParty.Clear();
				InputManager.GetInstance().EndSession();
			}
		}

		public override void Update(float fDeltaTime) {
			InputPlayer player = InputManager.GetInstance().DirectPadStateMaster();

			if (m_TrialMode != GameProgress.GetInstance().IsDemo()) {
				m_TrialMode = GameProgress.GetInstance().IsDemo();
				m_Page.ResetItems();
			}

			bool bIsTop = GameStateStack.GetInstance().IsTop(this);
			if (bIsTop) {
				m_Page.Update(fDeltaTime);
				// && binds tighter than ||, so this reads: B, or Start outside the main menu, or a
				// controller disconnect on the main menu.
				if (player.JustPressed(Buttons.B) ||
						(player.JustPressed(Buttons.Start) && !m_IsMainMenu ||
						(m_IsMainMenu && LorvoTec.InputManager.GetInstance().State == InputManagerState.ContDisconnect))) {

					LorvoTec.GameStateStackRequest cmd;
					cmd = new LorvoTec.GameStateStackRequest();
					cmd.Action = LorvoTec.GameStateAction.Pop;
					LorvoTec.GameStateStack.GetInstance().AddCommand(cmd);
					if (m_IsMainMenu) {
						LorvoTec.AudioManager.GetInstance().PlayFX("TickNo");
						GameStateTitle title = new GameStateTitle();
						// The same request object is sent again as a Push of the title screen
						// after the Pop.
						cmd.State = title;
						cmd.Action = LorvoTec.GameStateAction.Push;
						LorvoTec.GameStateStack.GetInstance().AddCommand(cmd);
					}
				}
			}
			// Colours are reapplied whenever the menu gains or loses the top of the stack.
			if (m_bTopState != bIsTop)
				ResetGroupColours();
			m_bTopState = bIsTop;
			m_AddTimer.Update(fDeltaTime);
			if (m_AddTimer.IsFinished())
				CreateNewAdd();
			if (m_AddBarUtil != null) 
				m_AddBarUtil.Alpha = m_AddTimer.Value();
		}

		/// <summary>
		/// The main menu ignores input manager errors and handles a disconnect in Update instead.
		/// </summary>
		public override void OnInputManagerError() {
			if (m_IsMainMenu == false)
				base.OnInputManagerError();
		}


		public override void Draw() {
			if (LorvoTec.GameStateStack.GetInstance().IsTop(this)) {
				m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
				m_Page.Draw(m_SpriteBatch, 1.0f);
				m_SpriteBatch.End();
			}
		}
	}
}
