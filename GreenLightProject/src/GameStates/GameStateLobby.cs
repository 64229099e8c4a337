/*
 * Runs a map-selection lobby screen. On init it keeps only the game data entries that suit the
 * party size, and the d-pad moves a clamped index through that filtered list. A or B then queues
 * stack commands to start the chosen map or to go back to a configured state. The index is written
 * to the session item "MapSelection" before leaving either way, and the constructor reads it back
 * so the cursor is restored on return. Update also recolours each map's HUD group by lock state
 * and refreshes the description every frame. Draw renders the page, then blooms only the selected
 * group's items over it through render targets.
 */
using System;
using System.Collections.Generic;
using LorvoTec;
using LorvoTec.Hud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace GreenLightProject.GameStates
{
    class GameStateLobby : GameStateBase
    {
        protected SpriteBatch m_SpriteBatch;

        /// <summary>
        /// Created in the constructor but only usable after DoInit initialises it with the content
        /// manager and viewport; Draw uses it to copy and blur between render targets.
        /// </summary>
        private PostProcess m_PostProcess;

        /// <summary>
        /// Read in DoInit, so a derived state must set it before initialisation to load a different
        /// layout.
        /// </summary>
        protected String m_LayoutFile;

        /// <summary>
        /// Full type name handed to GameStateStack.CreateState when backing out; public so whoever
        /// creates the lobby can point it elsewhere.
        /// </summary>
        public String m_BackStateType;
        /// <summary>
        /// When true, backing out inserts a GameStateGreenFront replace between DestroyToRoot and
        /// pushing the back state.
        /// </summary>
        public bool m_FullResetBack;

        protected HudPage m_Page;

        HudText m_DescItem;

        /// <summary>
        /// HudId of the selected entry; DrawBloom uses it as the group name of the items to glow.
        /// </summary>
        String m_SelectedGroup;

        /// <summary>
        /// Index into m_ActiveGameData, not into the full game data list; the map name is built
        /// from it as "Map" + (index + 1).
        /// </summary>
        int m_Selected;

        /// <summary>
        /// Filled once in DoInit, in the order GLPMain.GetGameDataList returns entries.
        /// </summary>
        List<GameData> m_ActiveGameData;

        public GameStateLobby()
        {
            m_LayoutFile = "Data\\HudPages\\LobbySingleScreenLayout";

            m_BackStateType= "GreenLightProject.GameStates.GameStateMenu";

            m_Selected = 0;
            if (GameProgress.GetInstance().IsTrial())
            {
                // Trial builds start on index 2 instead of 0, unless a saved selection overrides
                // it below.
                m_Selected = 2;
            }

            //  In case we return here after voting
            String str = GameProgress.GetInstance().GetSessionItem("MapSelection");
            // An empty session item means no saved selection; otherwise it must parse as an
            // integer or int.Parse throws.
            if (str.Length > 0)
            {
                m_Selected = int.Parse(str);
            }

            m_PostProcess = new PostProcess();

            m_ActiveGameData = new List<GameData>();

            m_FullResetBack = false;
        }

        protected override void DoInit()
        {
            GamerHelper.SetPresence(GamerPresenceMode.SurvivalMode);

            m_PostProcess.Initialise(m_Content, m_Graphics, m_Graphics.GraphicsDevice.Viewport);

            m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);

            PropertyDoc pageDoc = PropertyDocCache.GetInstance().PropertyDoc(m_LayoutFile);

            m_Page = HudPage.LoadFromDoc(pageDoc);

            m_DescItem = (HudText)m_Page.FindItemByName("confirm text");

            // Fewer than two party members counts as single; the two checks below are exclusive,
            // so an entry flagged both Single and Multi is added once.
            bool bSingle = (GameStateGreenSurvival.PlayerParty.Count < 2);

            foreach (GameData gameData in GLPMain.GetGameDataList() )
            {
                if (bSingle && gameData.Single)
                {
                    m_ActiveGameData.Add(gameData);
                }
                if (!bSingle && gameData.Multi)
                {
                    m_ActiveGameData.Add(gameData);
                }
            } 

            // The stored or default index is held within the filtered list.
            if (m_Selected >= m_ActiveGameData.Count)
            {
                // A saved or trial index can exceed the filtered list, e.g. 5 saved with 3 entries
                // becomes 2.
                m_Selected = m_ActiveGameData.Count - 1;
            }
            m_SelectedGroup = m_ActiveGameData[m_Selected].HudId;
        }

        public override void Update(float fDeltaTime)
        {
            // The page animates before the top-of-stack check, so it keeps updating while another
            // state is over this one.
            m_Page.Update(fDeltaTime);

            bool bEnter = false;
            bool bBack = false;

            if (!GameStateStack.GetInstance().IsTop(this))
                return;

            InputHelperDPad dpad = new InputHelperDPad();

            // With fewer than two teams only the master pad drives the lobby; otherwise every
            // player whose team has MapSelector set feeds the same dpad and flags, so any of them
            // can move or confirm.
            if( GameStateGreenSurvivalVS.TeamParty.Count < 2 )
            {
                InputPlayer player = InputManager.GetInstance().DirectPadStateMaster();

                dpad.Update(player);

                bEnter |= player.JustPressed(Buttons.A);
                bBack |= player.JustPressed(Buttons.B);
            }
            else
            {
                foreach( SurvivalPlayer survivor in GameStateGreenSurvival.PlayerParty )
                {
                    if (GameStateGreenSurvivalVS.TeamParty[survivor.TeamIndex].MapSelector)
                    {
                        InputPlayer player = InputManager.GetInstance().DirectPadState(survivor.InputIndex);

                        dpad.Update(player);

                        bEnter |= player.JustPressed(Buttons.A);
                        bBack |= player.JustPressed(Buttons.B);
                    }
                }
            }

            if (bEnter)
            {
                GameProgress.GetInstance().SetSessionItem("MapSelection", m_Selected.ToString());

                // Availability is checked by this positional name ("Map1" for index 0), while
                // usage and lock display use the entry's HudId.
                String name = "Map"+(m_Selected+1);

                if (GameProgress.GetInstance().IsItemAvailable(name))
                {
                    AudioManager.GetInstance().PlayFX("WaveStart");

                    GameState newState = null;

                    // A multi-player party picks VS or co-op survival by
                    // GameStateLobbyMult.ModeVS; a single player, or no choice made, falls back to
                    // plain survival below.
                    if (GameStateGreenSurvival.PlayerParty.Count > 1)
                    {
                        if (GameStateLobbyMult.ModeVS)
                        {
                            newState = new GameStateGreenSurvivalVS();
                        }
                        else
                        {
                            newState = new GameStateGreenSurvival();
                        }
                    }
                    
                    if(newState==null)
                    {
                        newState = new GameStateGreenSurvival();
                    }

                    // These statics are set before the Replace request is processed, so the new
                    // survival state can read the chosen map's data.
                    GameStateGreenSurvival.SurvivalDataFile = m_ActiveGameData[m_Selected].SurvivalData; 
                    GameStateGreenSurvival.SurvivalTable = m_ActiveGameData[m_Selected].HiScoreTable;
                    GameStateGreenSurvival.SurvivalMapName = name;
                    GameStateGreenSurvival.SurvivalMapIndex = m_Selected + 1; //  For leaderboards

                    String itemId = m_ActiveGameData[m_Selected].HudId;
                    GameProgress.GetInstance().UsedItem(itemId);

                    GameStateStackRequest request = new GameStateStackRequest();
                    request.State = newState;
                    request.Action = GameStateAction.Replace;

                    // Returning here skips back and d-pad handling for this frame once a start is
                    // queued.
                    GameStateStack.GetInstance().AddCommand(request);
                    return;
                }
                else
                {
                    AudioManager.GetInstance().PlayFX("Negative");
                }
            }

            if (bBack)
            {
                GameProgress.GetInstance().SetSessionItem("MapSelection", m_Selected.ToString());

                AudioManager.GetInstance().PlayFX("TickNo");

                // The back state is created before any command is queued, then added last by the
                // Push below.
                GameState backState = GameStateStack.GetInstance().CreateState(m_BackStateType);
                GameStateStackRequest requestEnter = new GameStateStackRequest();
                // Queued order matters: the stack is cut to its root, the root is optionally
                // replaced by the front screen, then the back state is pushed on top.
                requestEnter.Action = GameStateAction.DestroyToRoot;

                GameStateStack.GetInstance().AddCommand(requestEnter);

                if (m_FullResetBack)
                {
                    requestEnter = new GameStateStackRequest();
                    requestEnter.State = new GameStateGreenFront();
                    requestEnter.Action = GameStateAction.Replace;

                    GameStateStack.GetInstance().AddCommand(requestEnter);
                }

                requestEnter = new GameStateStackRequest();
                requestEnter.State = backState;
                requestEnter.Action = GameStateAction.Push;

                GameStateStack.GetInstance().AddCommand(requestEnter);
                return;
            }

            // Moving past either end clamps and plays LimitTick, e.g. with 3 entries at index 2,
            // right gives 3, which is clamped back to 2.
            if (dpad.m_Right)
            {
                m_Selected++;

                if (m_Selected >= m_ActiveGameData.Count)
                {
                    AudioManager.GetInstance().PlayFX("LimitTick");
                    m_Selected = m_ActiveGameData.Count - 1;
                }
                else
                {
                    AudioManager.GetInstance().PlayFX("MoveSel");
                }

                m_SelectedGroup = m_ActiveGameData[m_Selected].HudId;
            }

            if (dpad.m_Left)
            {
                m_Selected--;

                if (m_Selected < 0)
                {
                    AudioManager.GetInstance().PlayFX("LimitTick");
                    m_Selected = 0;
                }
                else
                {
                    AudioManager.GetInstance().PlayFX("MoveSel");
                }

                m_SelectedGroup = m_ActiveGameData[m_Selected].HudId;
            }

            // Each entry's HUD group is restyled every frame from the current progress, so unlocks
            // show without reloading the page.
            for (int i = 0; i < m_ActiveGameData.Count; i++)
            {
                String hudId = m_ActiveGameData[i].HudId;

                String hudNameLocked = hudId + "Locked";

                List<HudItem> items = m_Page.FindItemsByGroup(hudId);

                HudItem newItem = m_Page.FindItemByName(hudId + "New");

                Color col = Color.White;
                bool locked = false;

                // Locked entries are greyed and their "New" marker hidden; unlocked ones show the
                // marker only while the item is still new.
                if (!GameProgress.GetInstance().IsItemAvailable(hudId))
                {
                    col = new Color(128, 128, 128, 255);
                    locked = true;

                    // The page must contain an item named HudId + "New" for every active entry.
                    newItem.Enabled = false;
                }
                else
                {
                    newItem.Enabled = GameProgress.GetInstance().IsItemNew(hudId);
                }

                foreach (HudItem item in items)
                {
                    item.Colour = col;

                    // The HudId + "Locked" item stays white and is shown only when locked, while
                    // every other group item takes the tint.
                    if (item.Name == hudNameLocked)
                    {
                        item.Colour = Color.White;
                        item.Enabled = locked;
                    }
                }
            }

            {
                //  Update description
                {
                    String itemId = m_ActiveGameData[m_Selected].HudId;

                    GameProgressItem item = GameProgress.GetInstance().FindItem(itemId);

                    // Description priority: demo text first, then the unlock condition for a
                    // locked item, then the normal description.
                    if (GameProgress.GetInstance().IsDemo())
                    {
                        m_DescItem.Text = item.DescInTrial;
                    }
                    else if (!GameProgress.GetInstance().IsItemAvailable(itemId))
                    {
                        m_DescItem.Text = item.TriggerDesc;
                    }
                    else
                    {
                        m_DescItem.Text = item.Desc;
                    }
                }
            }
        }

        protected virtual void DrawNormal()
        {
            m_Page.Draw(m_SpriteBatch, 1.0f);
        }

        protected virtual void DrawBloom()
        {
            // Only enabled items of the selected group are drawn into the bloom source, passing
            // 0.7 where DrawNormal passes 1.0.
            List<HudItem> items = m_Page.FindItemsByGroup(m_SelectedGroup);

            foreach (HudItem item in items)
            {
                if (item.Enabled)
                {
                    item.Draw(m_SpriteBatch, 0.7f);
                }
            }
        }

        public override void Draw()
        {
            m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            DrawNormal();
            m_SpriteBatch.End();

            // The final copy writes into RT.Main, so the normal pass above is expected to have
            // gone into that target.
            RenderTarget2D original = RenderTargetManager.GetInstance().Target(RT.Main);
            RenderTarget2D bloomBlur = RenderTargetManager.GetInstance().Target(RT.HalfA);

            m_Graphics.GraphicsDevice.SetRenderTarget(0, bloomBlur);
            // A black clear means the additive step below adds only the glow of the selected
            // items.
            m_Graphics.GraphicsDevice.Clear(Color.Black);

            m_Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            DrawBloom();
            m_SpriteBatch.End();

            RenderTarget2D blurWork = RenderTargetManager.GetInstance().Target(RT.QuarterA);
            RenderTarget2D blurWorkB = RenderTargetManager.GetInstance().Target(RT.QuarterB);

            m_PostProcess.m_Blend = SpriteBlendMode.None;
            // The half-size bloom image is downsampled to a quarter-size target, then blurred
            // twice with QuarterB as scratch to widen the glow.
            m_PostProcess.ImageCopy(bloomBlur, blurWork, Color.White);
            m_PostProcess.Blur2(blurWork, blurWorkB, 1.2f, 1.0f);
            m_PostProcess.Blur2(blurWork, blurWorkB, 1.2f, 1.0f);

            m_PostProcess.m_Blend = SpriteBlendMode.None;
            // HalfA is free to reuse once its content is in blurWork; it now holds the original
            // scene, the blurred glow is added on top, and the result is copied back to Main.
            m_PostProcess.ImageCopy(original, bloomBlur, Color.White);

            m_PostProcess.m_Blend = SpriteBlendMode.Additive;
            m_PostProcess.ImageCopy(blurWork, bloomBlur, Color.White);


            m_PostProcess.m_Blend = SpriteBlendMode.None;
            m_PostProcess.ImageCopy(bloomBlur, original, Color.White);
        }
    }
}
