/*
 * Shows the high score screen in one of two modes, chosen by whether m_CurrentEntry is set before
 * initialisation: a game-over page with run stats, name editing and performance feedback, or a
 * browsing page over the single-player survival tables. DoInit loads the HUD layout for the mode,
 * finds the HudTable and fills it. Update reads the master pad only while this state is on top of
 * the stack, and it queues state-stack commands to leave the screen or start a game. Table rows
 * come either from the local table named by m_CurrentTableName or from the shared
 * m_HighScoreBuffer after FetchTableDataGlobal, as m_TableMode selects. Draw renders the HUD, then
 * blurs the selected table group into a glow that is added over the main target.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using LorvoTec;
using LorvoTec.Hud;

using GreenLightProject.GameGraph;

namespace GreenLightProject.GameStates
{
	enum GameHiMode
	{
		Normal,
		GameOver,
		NameEdit,
		Special
	};

	class GameStateHiScores : GameStateBase
	{
		/// <summary>
		/// Shared by all instances. FetchTableDataGlobal fills it, and after a fetch only the first
		/// m_TableMax entries are valid.
		/// </summary>
		public static Highscore[]	m_HighScoreBuffer = new Highscore[MaxHiScoreBuffer];
		/// <summary>
		/// Static so it survives into the new scores screen queued after name entry, where
		/// FillTableDataLocal highlights the matching row in Normal mode.
		/// </summary>
		public static HighScoreTableEntry	m_LastEntry = null;
		public const int			MaxHiScoreBuffer = 1200;

		#region fields

		/// <summary>
		/// Row of the signed-in gamer within m_HighScoreBuffer, or -1 when the last fetch did not
		/// contain them.
		/// </summary>
		int							m_MyIndex = -1;
		SpriteBatch					m_SpriteBatch;

		StringFormat				m_Format;
		StringFormat				m_FormatF;

		//	TABLE SCROLLING
		int							m_TableScroll = 0;
		/// <summary>
		/// Entry count from the last global or friends fetch; ClampTableScroll and
		/// FillTableDataGlobal bound scrolling by it.
		/// </summary>
		int							m_TableMax = 0;
		/// <summary>
		/// 0 is local, 1 is global and 2 is friends; Y cycles it, and FillTableData and UpdateTitle
		/// read it.
		/// </summary>
		int							m_TableMode = 0;

		PostProcess					m_PostProcess;
		
		HudPage						m_HudPage;

		PerformanceFeedback			m_Performance;
		HudPage						m_PerformancePage;

		//	TYPE
		GameHiMode					m_Mode = GameHiMode.Normal;
		
		//	OLD STUFF
		HiscoreHighlightTableRowDraw	m_TableHighlightCustomDraw = new HiscoreHighlightTableRowDraw(new Vector4(1.0f, 1.0f, 1.0f, 1.00f));
		HiscoreHighlightTableRowDraw	m_TableHighlightCustomDrawLocal = new HiscoreHighlightTableRowDraw(new Vector4(1.0f, 1.0f, 1.0f, 0.75f));
		HiscoreHighlightTableRowDraw	m_TableHighlightCustomDrawNone = new HiscoreHighlightTableRowDraw(new Vector4(1.0f, 1.0f, 1.0f, 0.5f));

		/// <summary>
		/// Index of the current entry's row in m_HTable. FillTableDataLocal sets it, and Update
		/// uses it to rename that row after keyboard entry.
		/// </summary>
		int							m_CurrentEntryRow = -1;

		/// <summary>
		/// Starts at 0 so name editing is live on the game-over page; Start sets it to -1 once the
		/// name is accepted.
		/// </summary>
		int							m_NameCursor = 0;

		Timer						m_RepeatTimer = new Timer(1);
		Timer						m_IntroTimer = new Timer(2);
		Vector2						m_TableCentre = new Vector2(640,360);
		Vector2						m_TableSize = new Vector2(640,500);
		HudText						m_NameItem;

		//	NEW STUFF
		HudGroupUtil[]				m_TableUtil = new HudGroupUtil[6];
		/// <summary>
		/// Selected table, 0-based. It is public so a caller can pick the table before DoInit, as
		/// the name-entry exit does.
		/// </summary>
		public int					m_TableIndex = 0;
		HudTable					m_HTable;

		List<GameData>				m_ActiveGameData;

		/// <summary>
		/// Run statistics written by the caller before DoInit and shown on the game-over page.
		/// </summary>
		public float				m_StatTotalTime;
		public float				m_StatTotalCars;
		public float				m_StatAmb;
		public float				m_StatWave;

		/// <summary>
		/// Non-null only while a Guide keyboard request is outstanding; Update polls it each frame.
		/// </summary>
		IAsyncResult				m_KeyboardResult = null;
	
		/// <summary>
		/// Setting this before DoInit switches the screen to GameOver mode and marks which row to
		/// highlight.
		/// </summary>
		public HighScoreTableEntry	m_CurrentEntry = null;

		public string				m_CurrentTableName = null;

		/// <summary>
		/// Advances at three times real time and drives the cursor blink in DrawNormal.
		/// </summary>
		float						m_TimeAcc = 0.0f;


		#endregion

		#region methods

		public GameStateHiScores()
		{
			// Defaults to the first table; DoInit replaces it with the name at m_TableIndex.
			m_CurrentTableName = GLPMain.GetHiScoreTableList()[0].Name;
		}

		public override void Shutdown()
		{
			// Both objects are created in DoInit, so Shutdown relies on DoInit having run.
			m_HudPage.Shutdown();
			m_SpriteBatch.Dispose();
			
			base.Shutdown();
		}

		protected override void DoInit()
		{
			//	Create post process and SpriteBatch
			m_PostProcess = new PostProcess();
			m_PostProcess.Initialise(m_Content, m_Graphics, m_Graphics.GraphicsDevice.Viewport);
			m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);

			//	Create StringFormats for formatted string output
			m_Format = new StringFormat();
			m_FormatF = new StringFormat();
			
			// Later branches mostly test m_Mode, which stays Normal unless this branch runs.
			if (null != m_CurrentEntry)
			{
				//	Play game over sting
				m_Mode = GameHiMode.GameOver;

				PerformanceFeedback.EndGame = true;

				GamerHelper.SetPresence(GamerPresenceMode.GameOver);

				AudioManager.GetInstance().PlayFX("EndGame");

				//	Load game over page
				PropertyDoc				GameOverHud = PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\GameOverHudLayout");

				m_HudPage = HudPage.LoadFromDoc(GameOverHud);
				
				m_HudPage.ResetItems();


				//	Promote player
				if (m_CurrentEntry.Score > 75000)
					GameProfile.SetCompetenceLevel(7);
			}
			else
			{
				GamerHelper.SetPresence(GamerPresenceMode.AtMenu);
				PropertyDoc				ScoresHud = PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\ScoresHudLayout");

				m_HudPage = HudPage.LoadFromDoc(ScoresHud);

				m_HudPage.ResetItems();
			}

			//	Find high score table hud
			HudItem				PosItem = m_HudPage.FindItemByName("HiScoreTable");
			// Without a HiScoreTable item, the default centre 640,360 and size 640,500 stay in
			// use.
			if (null != PosItem)
			{
				m_TableCentre = PosItem.Centre;
				m_TableSize = PosItem.Size;
			}
		
			// Game-over only: copies the entry's name and each run statistic into the HUD text
			// items, skipping any stat item that is absent.
			if (m_Mode == GameHiMode.GameOver)
			{
				//	Update player name
				m_NameItem = (HudText)m_HudPage.FindItemByName("PlayerName");
				m_NameItem.Text = m_CurrentEntry.Name;

				//	Update stats
				HudText			StatItem;	

				StatItem = (HudText)m_HudPage.FindItemByName("ScoreStat");
				if (null != StatItem)
					StatItem.Text = m_CurrentEntry.Score.ToString();
			
				StatItem = (HudText)m_HudPage.FindItemByName("TimeStat");
				if (null != StatItem)
				{
					// m_Format is reset first so text from an earlier format does not carry over.
					m_Format.Reset();
					m_Format.AddFormatTime(m_StatTotalTime, true);
					StatItem.Text = m_Format.c_str().ToString();
				}
				
				StatItem = (HudText)m_HudPage.FindItemByName("TotalCarsStat");
				if (null != StatItem)
					StatItem.Text = m_StatTotalCars.ToString();
				
				StatItem = (HudText)m_HudPage.FindItemByName("WaveStat");
				if (null != StatItem)
					StatItem.Text = m_StatWave.ToString();
				
				StatItem = (HudText)m_HudPage.FindItemByName("AmbStat");
				if (null != StatItem)
					StatItem.Text = m_StatAmb.ToString();
			}


			//	Hi jack page to support local / single player survival data
			m_ActiveGameData = new List<GameData>();
			// Normal mode keeps only single-player GameData, and m_ActiveGameData is indexed by
			// the same i as the hi score tables and the Table{i} HUD groups.
			if (m_Mode == GameHiMode.Normal)
			{
				foreach(GameData g in GLPMain.GetGameDataList())
					if (g.Single)
						m_ActiveGameData.Add(g);

			
				//	Handle opening / closing of maps 
				for (int i = 0; i < GLPMain.GetHiScoreTableList().Count; ++i)
				{
					// Each table is sorted and cropped with a limit of 10 before
					// FillTableDataLocal reads it.
					GLPMain.GetHiScoreTableList()[i].SortAndCrop(10);
				
					// Group names run Table0, Table1 and so on, matching the loop index.
					m_TableUtil[i] = new HudGroupUtil(m_HudPage, "Table" + i.ToString(), "");

					string		GameId = m_ActiveGameData[i].HudId;
					
					GameProgress.GetInstance().FindItem(GameId);

					Color				TextCol = Color.White;
					// An available map hides its "closed" item and keeps white text. A locked map
					// keeps that item and greys every item in its group to 128,128,128.
					if (GameProgress.GetInstance().IsItemAvailable(GameId))
					{
						//	Closed
						HudItem		OutItem = m_TableUtil[i].GetItem("closed");
						OutItem.Enabled = false;
					}
					else
					{
						TextCol = new Color(128,128,128,255);
					}
					
					foreach(HudItem item in m_TableUtil[i].Items)
						item.Colour = TextCol;

					// Every group starts dimmed at 0.7; the selected group is raised to full alpha
					// after the loop.
					m_TableUtil[i].Alpha = 0.7f;
				}

				m_TableUtil[m_TableIndex].Alpha = 1.0f;
				
				UpdateTitle();

			}
			else
			{
				//	Load performance feedback
				PropertyDoc			PerformanceHud = PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\PerformanceHudLayout");

				// GameOver mode loads the performance page instead of the table groups, so
				// m_TableUtil stays unfilled and only Normal-mode paths index it.
				m_PerformancePage = HudPage.LoadFromDoc(PerformanceHud);
				
				m_Performance = new PerformanceFeedback();

				PropertyDoc			Perform = PropertyDocCache.GetInstance().PropertyDoc("Data\\Performance");
				m_Performance.Load(Perform.GetRoot(), m_PerformancePage);
				
			}

			// m_HTable and m_CurrentTableName must be set before FillTableData, which clears
			// m_HTable's rows and looks the local table up by name.
			m_HTable = (HudTable)m_HudPage.FindItemByName("HiScoreTable");

			m_CurrentTableName = GLPMain.GetHiScoreTableList()[m_TableIndex].Name;

			FillTableData();

			m_HudPage.SetInputIndex(InputManager.GetInstance().MasterIndex());

			base.DoInit();
		}

		/// <summary>
		/// Accepts letters, digits, space and the listed symbols: 'a' and '#' pass, while '-' and
		/// '.' fail.
		/// </summary>
		bool IsAllowed(char c)
		{
			if (char.IsLetterOrDigit(c))
				return true;

			switch (c)
			{
				case '_':
				case '{':
				case '|':
				case '}':
				case '[':
				case ']':
				case '@':
				case '$':
				case '#':
				case '+':
				case ' ':
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Swaps the HUD groups from the name-edit controls back to the plain game-over display.
		/// </summary>
		void EndNameEntry()
		{
			m_HudPage.SetEnableGroup("NameEdit", false);
			m_HudPage.SetEnableGroup("GameOver", true);
		}

		public override void Update(float fDeltaTime)
		{
			// The timers and HUD pages advance every frame, even when another state covers this
			// one; input is handled only after the top-of-stack check.
			m_TimeAcc += fDeltaTime * 3.0f;

			m_IntroTimer.Update(fDeltaTime);

			m_HudPage.Update(fDeltaTime);

			if (null != m_PerformancePage)
			{
				m_Performance.Update(fDeltaTime);

				m_PerformancePage.Update(fDeltaTime);
			}


			if (!GameStateStack.GetInstance().IsTop(this)) return;


			//	Handle B to escape
			InputPlayer MasterState = InputManager.GetInstance().DirectPadStateMaster();

			// B leaves the screen only from Normal mode; on the game-over page it is ignored.
			if (MasterState.JustPressed(Buttons.B))
			{
				if (GameHiMode.Normal == m_Mode)
				{
					AudioManager.GetInstance().PlayFX("TickNo");

					GameStateMenu			MenuScreen = new GameStateMenu();
					
					GameStateStackRequest	Request;
					
					// DestroyToRoot then Push queues a full stack reset before the menu opens, so this
					// screen is dropped.
					Request.State = null;
					Request.Action = GameStateAction.DestroyToRoot;
					GameStateStack.GetInstance().AddCommand(Request);

					Request.State = MenuScreen;
					Request.Action = GameStateAction.Push;
					GameStateStack.GetInstance().AddCommand(Request);
				}
			}
			
			// A fresh helper each frame turns the master pad state into the m_Left, m_Right, m_Up
			// and m_Down flags used below.
			InputHelperDPad DPadHelper = new InputHelperDPad();
			DPadHelper.Update(InputManager.GetInstance().DirectPadStateMaster());


			//	GameOver
			if (GameHiMode.GameOver == m_Mode)
			{
				//	Toggle high score table
				if (null != m_Performance)
					m_HTable.Enabled = !m_Performance.ActiveState(); 
		
	
				//	Allow editing for those wanting vanity
				if (-1 != m_NameCursor)
				{
					// Start is accepted only while no keyboard request is pending, so an open
					// keyboard entry is not cut off.
					if (m_KeyboardResult == null)
					{
						InputPlayer playerState = InputManager.GetInstance().DirectPadStateMaster();

						if (playerState.JustPressed(Buttons.Start))
						{
							//	Accept
							m_NameCursor = -1;

							// Saves the table the entry belongs to before the stack is replaced.
							GLPMain.SaveHiScoreTable(m_CurrentTableName);

							EndNameEntry();

							//	Continue
							GameStateHiScores		ScoresScreen = new GameStateHiScores();
							// The replacement scores screen opens on the same table. It has no
							// m_CurrentEntry, so it runs in Normal mode.
							ScoresScreen.m_TableIndex = m_TableIndex;

							GameStateGreenFront			TitleScreen = new GameStateGreenFront();

							GameStateStackRequest		Request;

							Request.State = TitleScreen;
							// ClearAndPush with the title screen, then a push of the scores
							// screen, leaves title then scores on the stack.
							Request.Action = GameStateAction.ClearAndPush;
							GameStateStack.GetInstance().AddCommand(Request);

							Request.State = ScoresScreen;
							Request.Action = GameStateAction.Push;
							GameStateStack.GetInstance().AddCommand(Request);
					

							// Stored statically so the next screen highlights this entry.
							m_LastEntry = m_CurrentEntry;

							// Skips the rest of the frame now that this state is being replaced.
							return;
						}
					}

					//	Input on screen keyboard
					if (m_KeyboardResult == null)
					{
						if (InputManager.GetInstance().DirectPadStateMaster().JustPressed(Buttons.Y))
						{
							// Opens the system keyboard asynchronously for the master pad, seeded
							// with the current name; the poll below collects the result on a later
							// frame.
							m_KeyboardResult = Guide.BeginShowKeyboardInput(
									InputManager.GetInstance().DirectPadStateMaster().Index,
									GameProgress.GetTitle(), "enter a player name to appear in the local high score table", m_CurrentEntry.Name,
									null, null);
						}
					}

					if (m_KeyboardResult != null)
					{
						if (m_KeyboardResult.IsCompleted)
						{
							// A null result leaves the name unchanged. Otherwise the name is
							// stored on the master player's profile, and the entry takes it from
							// there.
							string result = Guide.EndShowKeyboardInput(m_KeyboardResult);

							m_KeyboardResult = null;
							
							if (null != result)
							{
								PlayerProfile	profile = PlayerProfileManager.GetInstance().Profile(InputManager.GetInstance().MasterIndex());

								profile.Name = result;
								m_CurrentEntry.Name = profile.Name;
							}
							
							m_NameItem.Text = m_CurrentEntry.Name;

							// Patches the table row in place rather than rebuilding the table.
							m_HTable.Rows[m_CurrentEntryRow].GetItem(1).Text = m_CurrentEntry.Name;
						}
					}
				}
			}

			//	Handle selecting from various tables
			
			//	Remember where we were
			int PreviousIndex = m_TableIndex;
			
			// Normal mode dims the old selection, moves it with the pad, then raises the new
			// selection to full alpha.
			if (GameHiMode.Normal == m_Mode)
			{
				//	Set previously selected alpha back to 0.7
				m_TableUtil[m_TableIndex].Alpha = 0.7f;
				
				if (DPadHelper.m_Right)
				{
					m_TableIndex++;
					// Pressing right past the last table stays on it and plays a limit tick; with
					// 6 tables, index 5 stays 5.
					if (m_TableIndex == GLPMain.GetHiScoreTableList().Count)
					{
						m_TableIndex = GLPMain.GetHiScoreTableList().Count-1;
						AudioManager.GetInstance().PlayFX("LimitTick");
					}
				}
				
				if (DPadHelper.m_Left)
				{
					m_TableIndex--;
					if (m_TableIndex < 0)
					{
						m_TableIndex = 0;
						AudioManager.GetInstance().PlayFX("LimitTick");
					}
				}
				
				if (DPadHelper.m_Down)
				{
					// Scrolls by a page of 10. ClampTableScroll reports whether the step landed
					// without clamping, which chooses the sound.
					m_TableScroll+=10;
					if (ClampTableScroll())
						AudioManager.GetInstance().PlayFX("TickYes");
					else
						AudioManager.GetInstance().PlayFX("LimitTick");
					FillTableData();
				}

				if (DPadHelper.m_Up)
				{
					m_TableScroll-=10;
					if (ClampTableScroll())
						AudioManager.GetInstance().PlayFX("TickYes");
					else
						AudioManager.GetInstance().PlayFX("LimitTick");
					FillTableData();
				}
				
				m_TableUtil[m_TableIndex].Alpha = 1.0f;

				m_CurrentTableName = GLPMain.GetHiScoreTableList()[m_TableIndex].Name;

			
				//	Reset 
				InputPlayer	MasterInput = InputManager.GetInstance().DirectPadStateMaster();
				// X while Back is held wipes and saves the selected table. The X handler further
				// down also fires on the same press.
				if (MasterInput.JustPressed(Buttons.X) && MasterInput.CurState.IsButtonDown(Buttons.Back))
				{
					HighScoreTableSimple		Table = GLPMain.GetHiScoreTable(m_CurrentTableName);
					
					Table.ResetTable();
					
					//	Force reset of table
					PreviousIndex = -1;
		
					GLPMain.SaveHiScoreTable(m_CurrentTableName);
					
					AudioManager.GetInstance().PlayFX("Score10");
				}

				//	Switch local / global / friends
				if (MasterInput.JustPressed(Buttons.Y))
				{
					AudioManager.GetInstance().PlayFX("ActionSel");

					// Cycles 0 local, 1 global, 2 friends, then back to 0.
					m_TableMode = (m_TableMode + 1) % 3;
					
					//	Force fetch and fill
					if (0 < m_TableMode) FetchTableDataGlobal();

					// Online modes fetch first so FillTableData reads a current buffer.
					FillTableData();

					UpdateTitle();
				}

				//	Easy to see our own high score
				if (MasterInput.JustPressed(Buttons.X))
				{
					AudioManager.GetInstance().PlayFX("Score10");
					
					// Online modes scroll so the player's row sits sixth: m_MyIndex 37 gives
					// scroll 32 and ranks 33 to 42. With m_MyIndex -1 or below 5, the scroll goes
					// to the top.
					if (0 < m_TableMode)
					{
						int MyEntry =  m_MyIndex - 5;
						if (MyEntry < 0) MyEntry = 0;
						m_TableScroll = MyEntry;

					}
					FillTableData();
				}

				//	Play
				if (MasterInput.JustPressed(Buttons.A))
				{
					// Map ids are 1-based, so table index 0 plays Map1.
					string	HudId = "Map" + (m_TableIndex + 1).ToString();
		
					if (GameProgress.GetInstance().IsItemAvailable(HudId))
					{
						//	Single player server is a bit different
						GameStateGreenSurvival			GameScreen = null;

						GameStateGreenSurvival.SeedSingle();

						GameScreen = new GameStateGreenSurvival();

						// The survival state is configured through static fields set here, next to
						// its creation, rather than through its constructor.
						GameStateGreenSurvival.SurvivalDataFile = m_ActiveGameData[m_TableIndex].SurvivalData;
						GameStateGreenSurvival.SurvivalTable = m_ActiveGameData[m_TableIndex].HiScoreTable;
						GameStateGreenSurvival.SurvivalMapName = HudId;
						GameStateGreenSurvival.SurvivalMapIndex = m_TableIndex+1;

						
						string				GameId = m_ActiveGameData[m_TableIndex].HudId;
						GameProgress.GetInstance().UsedItem(GameId);
						
						GameStateStackRequest	Request = new GameStateStackRequest();
						Request.State = GameScreen;
						// ClearAndPush replaces the whole stack with the game.
						Request.Action = GameStateAction.ClearAndPush;
						GameStateStack.GetInstance().AddCommand(Request);
						
						AudioManager.GetInstance().PlayFX("WaveStart");
					}
					else
						AudioManager.GetInstance().PlayFX("Negative");
				}
			}
			
			//	Re-populate 
			if (PreviousIndex != m_TableIndex)
			{
				// Runs after a table change, or after a reset, which sets PreviousIndex to -1.
				// Online modes refetch for the new table id first.
				AudioManager.GetInstance().PlayFX("MoveSel");
				if (0 != m_TableMode)
					FetchTableDataGlobal();

				FillTableData();
			}
		}
		

		void UpdateTitle()
		{
			HudText		TableTitle = (HudText)m_HudPage.FindItemByName("table_data_title");

			// Any other mode value leaves the title unchanged.
			switch (m_TableMode)
			{
				case 0:
					TableTitle.Text = "local (offline) high scores";
					break;
				case 1:
					TableTitle.Text = "global (online) high scores";
					break;
				case 2:
					TableTitle.Text = "friends (online) high scores";
					break;
			}
		}

		void FillTableDataLocal()
		{
			// Rows are built straight from the named local table's entries, and m_TableScroll is
			// not used.
			HighScoreTableSimple		Table = GLPMain.GetHiScoreTable(m_CurrentTableName);


			int Count = Table.Count();

			for (int i = 0; i < Count; ++i)
			{
				HighScoreTableEntry		Entry = Table.Entry(i);

				HudTableRow				Row = new HudTableRow();

				// The just-played entry on the game-over page, or the last saved entry when
				// browsing, gets full alpha. Other rows get 0.75 alpha when Data is non-zero, else
				// 0.5.
				if ((m_Mode == GameHiMode.GameOver && Entry == m_CurrentEntry)
					|| (m_Mode == GameHiMode.Normal && Entry == m_LastEntry))
				{
					m_CurrentEntryRow = i;
					Row.CustomDraw = m_TableHighlightCustomDraw;
				}
				else
				{
					if (0 != Entry.Data)
						Row.CustomDraw = m_TableHighlightCustomDrawLocal;
					else
						Row.CustomDraw = m_TableHighlightCustomDrawNone;
				}

				HudTableRowItem			RowItem = new HudTableRowItem();

				// Each row has four columns: the 1-based rank, the name, the score, and Data, or
				// '-' when Data is 0.
				RowItem.Type = (i>9) ? HudTableRowItemType.Default : HudTableRowItemType.Numeric;
				RowItem.iValue = i+1;
				Row.AddItem(RowItem);

				RowItem = new HudTableRowItem();
				RowItem.Type = HudTableRowItemType.Text;
				RowItem.Text = Entry.Name;
				Row.AddItem(RowItem);

				RowItem = new HudTableRowItem();
				RowItem.Type = HudTableRowItemType.Numeric;
				RowItem.iValue = Entry.Score;
				Row.AddItem(RowItem);

				RowItem = new HudTableRowItem();
				if (0 == Entry.Data)
				{
					RowItem.Type = HudTableRowItemType.Text;
					RowItem.Text = "-";
				}
				else
				{
					RowItem.Type = HudTableRowItemType.Numeric;
					RowItem.iValue = Entry.Data;
				}
				Row.AddItem(RowItem);

				m_HTable.Rows.Add(Row);
			}
		}
		/// <summary>
		/// Returns true only when m_TableScroll needed no change. With m_TableMax 23, a scroll of
		/// 20 becomes 18 so the last five rows show; a negative scroll, or any scroll when
		/// m_TableMax is under 5, becomes 0.
		/// </summary>
		bool ClampTableScroll()
		{
			if (0 > m_TableScroll)
			{
				m_TableScroll = 0;
				return false;
			}

			if (m_TableScroll > (m_TableMax - 5))
			{
				if (m_TableMax < 5)
				{
					m_TableScroll = 0;
					return false;
				}
					
				m_TableScroll = m_TableMax - 5;
				return false;
			}

			return true;
		}

		void FetchTableDataGlobal()
		{
			// Server table ids are 1-based, and the call's return value becomes the buffer's row
			// count.
			if (1 == m_TableMode)
				m_TableMax = HighscoreComponent.Global.GetHighscores(m_HighScoreBuffer, m_TableIndex+1);
			if (2 == m_TableMode)
				m_TableMax = HighscoreComponent.Global.GetHighscoresFriends(m_HighScoreBuffer, m_TableIndex+1);

			// Re-clamps because the new count may be smaller than the old scroll.
			ClampTableScroll();	

			// "Nobody" is passed as the fallback tag for the master pad.
			string	Gamer = GamerHelper.GetSignedInGamerTag(
				(PlayerIndex)InputManager.GetInstance().MasterIndex(), "Nobody");

			m_MyIndex = -1;
			// A linear scan where, on duplicates, the last match wins.
			for (int i = 0; i < m_TableMax; ++i)
				if (m_HighScoreBuffer[i].Gamer == Gamer)
					m_MyIndex = i;
		}

		void FillTableDataGlobal()
		{
			m_HTable.Rows.Clear();
			// Shows a window of up to 10 rows starting at m_TableScroll; a scroll of 18 with 23
			// entries shows ranks 19 to 23 and stops.
			for (int i = 0; i < 10; ++i)
			{
				int		Row = m_TableScroll + i;
				if (Row >= m_TableMax)
					return;

				Highscore	Entry = m_HighScoreBuffer[Row];

				HudTableRow				HudRow = new HudTableRow();

				// Only the player's own row gets a custom draw; the other rows use the default.
				if (Row == m_MyIndex)
					HudRow.CustomDraw = m_TableHighlightCustomDraw;

				HudTableRowItem			RowItem = new HudTableRowItem();

				RowItem.Type = (i>9) ? HudTableRowItemType.Default : HudTableRowItemType.Numeric;
				RowItem.iValue = Row+1;
				HudRow.AddItem(RowItem);

				RowItem = new HudTableRowItem();
				RowItem.Type = HudTableRowItemType.Text;
				RowItem.Text = Entry.Gamer;
				HudRow.AddItem(RowItem);

				RowItem = new HudTableRowItem();
				RowItem.Type = HudTableRowItemType.Numeric;
				RowItem.iValue = (int)Entry.Score;
				HudRow.AddItem(RowItem);

				RowItem = new HudTableRowItem();
				RowItem.Type = HudTableRowItemType.Text;
				// Global rows show the entry's message in the fourth column, in place of the local
				// Data value.
				RowItem.Text = Entry.Message;
				HudRow.AddItem(RowItem);

				m_HTable.Rows.Add(HudRow);
			}

		}


		public void FillTableData()
		{
			//	Erase current data
			m_HTable.Rows.Clear();

			// Modes 1 and 2 share one fill because FetchTableDataGlobal has already chosen the
			// source.
			switch (m_TableMode)
			{
				case 0:
					FillTableDataLocal();
					break;

				case 1:
					FillTableDataGlobal();
					break;

				case 2:
					FillTableDataGlobal();
					break;
			}
		}
		
		public void DrawNormal()
		{
			
			float		DrmOffset = m_IntroTimer.Progress();
			if (DrmOffset > 1)
				DrmOffset = 1;

			float		DisAlpha = 1;
			
			//	Draw hud - GameOver and normal
			m_HudPage.Draw(m_SpriteBatch, DisAlpha);



			//	Draw name entry
			if (m_CurrentEntry != null)
			{
				// The cursor character is redrawn over the name only while editing and while the
				// cursor lies within the text.
				if (-1 != m_NameCursor && m_NameCursor < m_NameItem.Text.Length)
				{
					// The name is centred on the item, so its left edge is the centre minus half
					// the measured size; adding the prefix width then reaches the cursor
					// character.
					Vector2		HotPos = m_NameItem.Centre - (m_NameItem.GetFont().MeasureString(m_NameItem.Text) * 0.5f);

					if (m_NameCursor > 0)
					{
						string TestStr = m_NameItem.Text.Substring(0, m_NameCursor);
						HotPos.X += m_NameItem.GetFont().MeasureString(TestStr).X;
					}

					Color	HotCol = Color.White;

					// m_TimeAcc grows at 3 per second, so the sine runs at 12 radians per second:
					// about 0.52 s per blink, with the cursor black for roughly 44% of it.
					float	Test = (float)System.Math.Sin(m_TimeAcc * 4.0f);
					if (Test < -0.2f) HotCol = Color.Black;

					// An empty name has no character under the cursor, so none is drawn.
					string		HotChar = m_NameItem.Text.Substring(m_NameCursor, 1);
					
					m_SpriteBatch.DrawString(m_NameItem.GetFont(), HotChar, HotPos, HotCol);
				}
			}
		}

		private void DrawBloom()
		{
			// Only the selected table group glows, at half alpha; GameOver mode draws no bloom.
			if (GameHiMode.Normal == m_Mode)
			{
				//	Draw only actively selected table hudels
				foreach (HudItem item in m_TableUtil[m_TableIndex].Items)
					if (item.Enabled) item.Draw(m_SpriteBatch, 0.5f);
			}
		}

		public override void Draw()
		{
			float		DrmOffset = m_IntroTimer.Progress();
			if (DrmOffset > 1)
				DrmOffset = 1;
	
			// Main holds the scene, and the half and quarter targets serve as glow work buffers.
			RenderTarget2D		BackBuffer = RenderTargetManager.GetInstance().Target(RT.Main);
			RenderTarget2D		GlowBuffer = RenderTargetManager.GetInstance().Target(RT.HalfA);
			RenderTarget2D		GlowTemp = RenderTargetManager.GetInstance().Target(RT.QuarterA);
			RenderTarget2D		GlowLarge = RenderTargetManager.GetInstance().Target(RT.QuarterB);


			//	Draw the menu backdrop
			m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

			// The HUD and the performance page go to whatever target is current on entry, before
			// the glow pass switches targets.
			DrawNormal();

			//	Then draw the performance page
			if (null != m_PerformancePage)
				m_PerformancePage.Draw(m_SpriteBatch, 1.0f);

			m_SpriteBatch.End();



			//	Then draw the glow - 2 stage blur - first into glow temp
			m_Graphics.GraphicsDevice.SetRenderTarget(0, GlowBuffer);
	
			//	Clear to black - because we're writing absolute values
			m_Graphics.GraphicsDevice.Clear(Color.Black);
			
			m_Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
		
			m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

			DrawBloom();

			m_SpriteBatch.End();

			m_PostProcess.m_Blend = SpriteBlendMode.None;
			// The glow is copied down to the quarter target and blurred twice, with GlowLarge as
			// scratch.
			m_PostProcess.ImageCopy(GlowBuffer, GlowTemp, Color.White);
			m_PostProcess.Blur2(GlowTemp, GlowLarge, 1.2f, 1.0f);
			m_PostProcess.Blur2(GlowTemp, GlowLarge, 1.2f, 1.0f);
			

			m_PostProcess.m_Blend = SpriteBlendMode.None;
			// The scene is copied into GlowBuffer, the blurred glow is added on top, and the sum
			// is copied back to Main, so Main is never read and written in the same pass.
			m_PostProcess.ImageCopy(BackBuffer, GlowBuffer, Color.White);
			m_PostProcess.m_Blend = SpriteBlendMode.Additive;	
			m_PostProcess.ImageCopy(GlowTemp, GlowBuffer, Color.White);
			m_PostProcess.m_Blend = SpriteBlendMode.None;
			m_PostProcess.ImageCopy(GlowBuffer, BackBuffer, Color.White); 

			base.Draw();
		}
		
		#endregion
	}
}
