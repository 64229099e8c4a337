/*
 * Runs the local multiplayer lobby for four pad slots. Each frame, Update checks readiness and
 * handles back, start, ready toggling and name entry for active pads; UpdateItems then rewrites
 * every slot's HUD from the pad and ready state. The static ModeVS must be set before
 * construction, because the constructor reads it to pick the VS layout and reset the two survival
 * teams. Starting builds the player party from ready slots, takes each team from slot parity, and
 * replaces this state with a plain lobby.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LorvoTec;
using LorvoTec.Hud;

namespace GreenLightProject.GameStates
{
	class GameStateLobbyMult :
		GameStateLobby
	{
		public GameStateLobbyMult()
		{
			m_KeyboardResultIndex = 0;

			// Hud Page ------------------------
			m_HudPlayer = new HudPlayer[4];
	
			m_ReadyList = new bool[4];
			for(int i = 0; i < 4; i++)
				m_ReadyList[i] = false;

			m_LayoutFile = "Data\\HudPages\\LobbyMultiScreenLayout";

			if(ModeVS)
			{	
				m_LayoutFile = "Data\\HudPages\\LobbyMultiVSScreenLayout";
				// Resets the VS team list to exactly two teams, each with a zero score and map
				// selection allowed.
				GameStateGreenSurvivalVS.TeamParty.Clear();

				SurvivalTeam TeamNo = new SurvivalTeam();
				TeamNo.Score = 0;
				TeamNo.MapSelector = true;
				GameStateGreenSurvivalVS.TeamParty.Add(TeamNo);

				TeamNo = new SurvivalTeam();
				TeamNo.Score = 0;
				TeamNo.MapSelector = true;
				GameStateGreenSurvivalVS.TeamParty.Add(TeamNo);
			}
		}

		protected override void DoInit()
		{
			// Runs before the item lookups below, which read m_Page.
			base.DoInit();
			GamerHelper.SetPresence(GamerPresenceMode.Stage);

			for(int i = 0; i < 4; i++)
			{
				// Item names use 1-based slot numbers, so slot 0 binds Player1, Instruction1,
				// Icon1 and icon_player1ready.
				m_HudPlayer[i].PlayerName = (HudText)m_Page.FindItemByName("Player" + (i + 1));
				m_HudPlayer[i].Instruction = (HudText)m_Page.FindItemByName("Instruction" + (i + 1));
				m_HudPlayer[i].PlayerIcon = (HudPanel)m_Page.FindItemByName("Icon" + (i + 1));
				m_HudPlayer[i].ReadyItem = m_Page.FindItemByName("icon_player" + (i + 1) + "ready");
				m_HudPlayer[i].NotReadyItem = m_Page.FindItemByName("icon_player" + (i + 1) + "notready");

				m_HudPlayer[i].JoinUtil = new HudGroupUtil(m_Page, "Player" + (i + 1) + "Join", "button_start_text");
				m_HudPlayer[i].ReadyUtil = new HudGroupUtil(m_Page, "Player" + (i + 1) + "Ready", "");

				m_HudPlayer[i].JoinUtil.Enabled = true;
				m_HudPlayer[i].ReadyUtil.Enabled = false;

				m_HudPlayer[i].JoinUtil.SetInputIndex(i);
				m_HudPlayer[i].ReadyUtil.SetInputIndex(i);

				m_HudPlayer[i].ReadyItem.Enabled = false;
				m_HudPlayer[i].NotReadyItem.Enabled = true;
		
				// The Master group is enabled only in the slot that matches the current master
				// pad.
				HudGroupUtil MasterUtil = new HudGroupUtil(m_Page, "Player" + (i + 1) + "Master", "");
				MasterUtil.SetInputIndex(i);
				MasterUtil.Enabled = i == InputManager.GetInstance().MasterIndex();
			}
		}

		/// <summary>
		/// Active pads show their profile name and icon plus a ready or not-ready marker, and they
		/// lose the join prompt unless they are the master. Inactive slots fall back to a not-ready
		/// marker and an enabled 'press start' prompt. If the master pad is inactive, this also
		/// overrides the 'map selection' prompt that Update set on the master slot.
		/// </summary>
		private void UpdateItems()
		{
			for(int i = 0; i < 4; i++)
			{
				InputPlayer Player = InputManager.GetInstance().DirectPadState(i);

				if(Player.Active)
				{
					PlayerProfile Profile = PlayerProfileManager.GetInstance().Profile((int)Player.Index);

					m_HudPlayer[i].PlayerName.Text = Profile.Name;
					m_HudPlayer[i].PlayerIcon.SetTexture(Profile.Icon);

					if(m_ReadyList[i])
					{
						m_HudPlayer[i].ReadyItem.Enabled = true;
						m_HudPlayer[i].NotReadyItem.Enabled = false;

						m_HudPlayer[i].Instruction.Enabled = true;
						m_HudPlayer[i].Instruction.Text = "ready";
					}
					else
					{
						m_HudPlayer[i].ReadyItem.Enabled = false;
						m_HudPlayer[i].NotReadyItem.Enabled = true;

						m_HudPlayer[i].Instruction.Enabled = true;
						m_HudPlayer[i].Instruction.Text = "not ready";
					}
					
					if(i != InputManager.GetInstance().MasterIndex())
						m_HudPlayer[i].JoinUtil.Enabled = false;
					
					m_HudPlayer[i].ReadyUtil.Enabled = true;
				}
				else
				{
					m_HudPlayer[i].ReadyItem.Enabled = false;
					m_HudPlayer[i].NotReadyItem.Enabled = true;
					
					m_HudPlayer[i].Instruction.Enabled = true;
					m_HudPlayer[i].Instruction.Text = "not ready";

					m_HudPlayer[i].JoinUtil.Enabled = true;
					m_HudPlayer[i].JoinUtil.Text = "press start";
			
					m_HudPlayer[i].ReadyUtil.Enabled = false;
				}
			}
		}
		
		/// <summary>
		/// True only when at least two pads are active and every one of them is ready. In VS, both
		/// even and odd slots must hold an active pad: slots 0 and 2 ready gives false, and slots 0
		/// and 1 ready gives true. The count on each side need not match.
		/// </summary>
		private bool VerifyAllReady()
		{
			int ReadyCount = 0;
			int Count = 0;

			bool FoundTeam1 = false;
			bool FoundTeam0 = false;

			for(int i = 0; i < 4; i++)
			{
				InputPlayer Player = InputManager.GetInstance().DirectPadState(i);
                if(Player.Active)
				{
					FoundTeam1 |= ((i%2) == 1);
					FoundTeam0 |= ((i%2) == 0);

					Count++;
					if(m_ReadyList[i])
						ReadyCount++;
				}
			}
		
			bool EqualTeams = true;
			if(ModeVS)
				EqualTeams = FoundTeam1 == FoundTeam0;	
			
			if(Count > 1 && Count == ReadyCount)
				return EqualTeams;

			return false;
		}
		
		public override void Update(float fDeltaTime)
		{
			m_Page.Update(fDeltaTime);

			InputPlayer Master = InputManager.GetInstance().DirectPadStateMaster();

			bool ReadyStart = VerifyAllReady();
			// The master index is re-read every frame.
			int MasterIndex = InputManager.GetInstance().MasterIndex();

			// The master's join prompt doubles as the start prompt and is enabled, labelled 'map
			// selection', only while VerifyAllReady passes.
			m_HudPlayer[MasterIndex].JoinUtil.Enabled = ReadyStart;
			m_HudPlayer[MasterIndex].JoinUtil.Text = "map selection";

			if(GameStateStack.GetInstance().IsTop(this))
			{
				// Back creates the state named by m_BackStateType, then queues a pop of this lobby
				// followed by a push of that state.
				if(Master.JustPressed(Buttons.B))
				{
					AudioManager.GetInstance().PlayFX("TickNo");
					GameState NewState = GameStateStack.GetInstance().CreateState(m_BackStateType);
					
					GameStateStackRequest Request = new GameStateStackRequest();
					Request.Action = GameStateAction.Pop;
					GameStateStack.GetInstance().AddCommand(Request);

					Request = new GameStateStackRequest();
					Request.State = NewState;
					Request.Action = GameStateAction.Push;
					GameStateStack.GetInstance().AddCommand(Request);
					
					return;
				}
				
				if(Master.JustPressed(Buttons.Start))
				{
					if(ReadyStart)
					{
						AudioManager.GetInstance().PlayFX("WaveStart");
						
						// The party is rebuilt from ready slots only, with the team index taken
						// from slot parity; for example, slots 0 and 3 ready give players on teams
						// 0 and 1.
						GameStateGreenSurvival.PlayerParty.Clear();
						for(int i = 0; i < 4; i++)
						{
							if(m_ReadyList[i])
							{
								SurvivalPlayer Player;
								Player.InputIndex = i;
								Player.TeamIndex = i%2;
								GameStateGreenSurvival.PlayerParty.Add(Player);
							}
						}

						InputManager.GetInstance().StartSession(GameStateGreenSurvival.PlayerParty.Count);
						
						GameStateLobby NewState = new GameStateLobby();
						NewState.m_BackStateType = "GreenLightProject.GameStates.GameStateLobbyMult";
						
						GameStateStackRequest Request = new GameStateStackRequest();
						Request.Action = GameStateAction.Pop;
						GameStateStack.GetInstance().AddCommand(Request);
						
						Request = new GameStateStackRequest();
						Request.State = NewState;
						Request.Action = GameStateAction.Push;
						GameStateStack.GetInstance().AddCommand(Request);
						
						return;
					}
				}

				for(int i = 0; i < 4; i++)
				{
					InputPlayer Player = InputManager.GetInstance().DirectPadState(i);

					if(Player.Active)
					{
						if(Player.JustPressed(Buttons.A))
						{
							// A toggles this slot's ready flag and plays a yes or no tick for the
							// new value.
							m_ReadyList[i] = !m_ReadyList[i];

							if(m_ReadyList[i])
								AudioManager.GetInstance().PlayFX("TickYes");
							else
								AudioManager.GetInstance().PlayFX("TickNo");
						}

						// Only one keyboard request is open at a time. m_KeyboardResultIndex
						// records which slot started it, so only that slot collects the result.
						if(m_KeyboardResult == null && Player.JustPressed(Buttons.Y))
						{
							PlayerProfile PP = PlayerProfileManager.GetInstance().Profile(i);
							m_KeyboardResult = Guide.BeginShowKeyboardInput(
								Player.Index, 
								GameProgress.GetTitle(), 
								"Player Name Enter - Slot " + (i + 1).ToString(), 
								PP.Name, null, null);
							m_KeyboardResultIndex = i;
						}

						if(m_KeyboardResult != null &&
							m_KeyboardResultIndex == i)
						{
							// Polled every frame until complete. A null result leaves the name
							// unchanged; otherwise the cleaned text becomes both the profile name
							// and the slot label.
							if(m_KeyboardResult.IsCompleted)
							{
								string InputString =  Guide.EndShowKeyboardInput(m_KeyboardResult);
								m_KeyboardResult = null;

								if(InputString != null)
								{
									InputString = GamerHelper.GetCleanPlayerName(InputString);
									PlayerProfile PP = PlayerProfileManager.GetInstance().Profile(i);
									PP.Name = InputString;
									m_HudPlayer[i].PlayerName.Text = InputString;
								}
							}
						}
					}
					else
						m_ReadyList[i] = false;
				}
			}	

			UpdateItems();
		}

		protected override void DrawNormal()
		{
			base.DrawNormal();
		}

		/// <summary>
		/// Redraws the enabled items of each active slot's Player group at alpha 0.5 for the bloom
		/// pass.
		/// </summary>
		protected override void DrawBloom()
		{
			for(int i = 0; i < 4; i++)
			{
				if(InputManager.GetInstance().DirectPadState(i).Active)
				{
					string Player = "Player" + (i + 1);
					List<HudItem> Items = m_Page.FindItemsByGroup(Player);

					foreach(HudItem Item in Items)
						if(Item.Enabled)
							Item.Draw(m_SpriteBatch, 0.5f);
				}
			}
		}

		/// <summary>
		/// Ready flag per slot, cleared while that slot's pad is inactive and this state is on top
		/// of the stack.
		/// </summary>
		private bool[] m_ReadyList;
		private HudPlayer[] m_HudPlayer;
	
		/// <summary>
		/// Versus-mode switch, read by the constructor for layout and teams and by VerifyAllReady
		/// for the rule that both sides need a pad.
		/// </summary>
		public static bool ModeVS;

		// Keyboard Support
		private IAsyncResult m_KeyboardResult;
		/// <summary>
		/// Slot whose Y press opened the pending keyboard request.
		/// </summary>
		private int m_KeyboardResultIndex;
	}
}
