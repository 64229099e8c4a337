/*
 * Runs the customise screen: four car group colours, music and effects volume, and a simple or
 * advanced car report, all shown on a HUD page loaded from a layout doc. While this state is on
 * top, each Update reads the master pad, moves the selection left or right, and changes the
 * selected setting up or down. It then writes the GameProfile values back into the HUD items.
 * Holding both shoulders and pressing X opens the guide keyboard; once the async input completes,
 * the text is checked against fixed codes, then admin-only commands, and last against
 * SimplePacker.DePack, whose output goes to ExecuteCode. Many of these paths end in
 * BackToStartScreen.
 */
using System;
using System.Collections.Generic;
using LorvoTec;
using LorvoTec.Hud;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using GreenLightProject.GameGraph;

namespace GreenLightProject.GameStates
{
    class GameStateCustomise: GameStateBase
    {
        SpriteBatch m_SpriteBatch;

        /// <summary>
        /// Static, so the count carries over when this screen is left and re-entered. Each failed
        /// unpack adds 1 and each privileged command from a non-admin adds 10. ExecuteCode does
        /// nothing once the count passes 5, for example after six failed unpacks (0 to 6) or after
        /// one refused privileged command.
        /// </summary>
        static int SecurityLock = 0;
        HudPage m_Page;
        List<HudGroupUtil> m_GroupItems;
        int m_ItemSelected;
        /// <summary>
        /// Non-null while a keyboard prompt is open; this blocks a second prompt from starting
        /// until the first is collected.
        /// </summary>
        IAsyncResult m_KeyboardResult;
        /// <summary>
        /// Cached so that Update can notice a switch between trial and full game and reset the page
        /// items.
        /// </summary>
        bool m_TrialMode;
        /// <summary>
        /// Child item names used by the colour loop: group i pairs "Car i" with "Name i". That loop
        /// reads only the first four of the five.
        /// </summary>
        string[] m_StrCars, m_StrNames;

        public GameStateCustomise() : base()
        {
            m_TrialMode = GameProgress.GetInstance().IsTrial();
            m_ItemSelected = 0;
            m_GroupItems = new List<HudGroupUtil>();

            m_StrCars = new string[5];
            m_StrNames = new string[5];

            m_StrCars[0] = "Car0";
            m_StrCars[1] = "Car1";
            m_StrCars[2] = "Car2";
            m_StrCars[3] = "Car3";
            m_StrCars[4] = "Car4";

            m_StrNames[0] = "Name0";
            m_StrNames[1] = "Name1";
            m_StrNames[2] = "Name2";
            m_StrNames[3] = "Name3";
            m_StrNames[4] = "Name4";
        }


        /// <summary>
        /// Saves the profile on the way out, so colour, volume and report changes persist.
        /// m_SpriteBatch is created in DoInit, so this needs DoInit to have run.
        /// </summary>
        public override void Shutdown()
        {
            GameProfile.GetInstance().Save();
            m_SpriteBatch.Dispose();
            base.Shutdown();
        }

        protected override void DoInit()
        {
            // Sets the gamer's presence to the shopping mode while this screen is open.
            GamerHelper.SetPresence(GamerPresenceMode.Shopping);
            m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);

            PropertyDoc doc = PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\CustomiseLayout");
            m_Page = HudPage.LoadFromDoc(doc);

            // The order here is a contract: indices 0 to 3 are the car colour groups, 4 is music
            // volume, 5 is effects volume and 6 is the car report toggle. Update addresses the
            // groups by these numbers.
            m_GroupItems.Add(new HudGroupUtil(m_Page, "Custom0", "Name0"));
            m_GroupItems.Add(new HudGroupUtil(m_Page, "Custom1", "Name1"));
            m_GroupItems.Add(new HudGroupUtil(m_Page, "Custom2", "Name2"));
            m_GroupItems.Add(new HudGroupUtil(m_Page, "Custom3", "Name3"));

            m_GroupItems.Add(new HudGroupUtil(m_Page, "Custom4", ""));
            m_GroupItems.Add(new HudGroupUtil(m_Page, "Custom5", ""));
            m_GroupItems.Add(new HudGroupUtil(m_Page, "Custom6", "Name"));

            // Only the master controller drives the page.
            m_Page.SetInputIndex(InputManager.GetInstance().MasterIndex());
        }

        public override void Update(float fDeltaTime)
        {
            InputPlayer CurrentInput = InputManager.GetInstance().DirectPadStateMaster();

            if (m_TrialMode != GameProgress.GetInstance().IsTrial())
            {
                m_TrialMode = GameProgress.GetInstance().IsTrial();
                // Items are reset so that the layout can reflect the new trial state.
                m_Page.ResetItems();
            }

            // When another state is on top this one ignores input and skips its HUD refresh, so
            // only the visible screen reacts.
            if (GameStateStack.GetInstance().IsTop(this) == true)
            {
                m_Page.Update(fDeltaTime);

                if (CurrentInput.JustPressed(Buttons.X) == true)
                {
                    // The keyboard opens only if X is pressed while both shoulders are held. The
                    // same X press is also seen by the reset check further down, which needs Back
                    // instead.
                    if ((CurrentInput.CurState.IsButtonDown(Buttons.LeftShoulder) == true) &&
                        (CurrentInput.CurState.IsButtonDown(Buttons.RightShoulder) == true))
                    {
                        if (m_KeyboardResult == null)
                        {
                            // Starts the prompt asynchronously; the result is polled on later
                            // frames below rather than through a callback.
                            m_KeyboardResult = Guide.BeginShowKeyboardInput(InputManager.GetInstance().DirectPadStateMaster().Index, GameProgress.GetTitle(), "enter unlock code", "", null, null);
                        }
                    }
                }

                if (m_KeyboardResult != null)
                {
                    if (m_KeyboardResult.IsCompleted == true)
                    {
                        String KeyboardInputResult = Guide.EndShowKeyboardInput(m_KeyboardResult);
                        // Cleared straight after EndShowKeyboardInput so that a later combo can
                        // open a new prompt. A null result is ignored.
                        m_KeyboardResult = null;

                        if (KeyboardInputResult != null)
                        {
                            bool SignedIn = false;
                            // SignedIn becomes true only if the master pad's gamer has one of
                            // three fixed gamertags and is signed in to Live. It gates debug mode,
                            // the message commands and the privileged cases in ExecuteCode.
                            SignedInGamer Player = GamerHelper.GetSignedInGamer((PlayerIndex)InputManager.GetInstance().MasterIndex());

                            if (Player != null)
                            {
                                if ((Player.Gamertag == "AdminGamerOne") ||
                                    (Player.Gamertag == "AdminGamerTwo") ||
                                    (Player.Gamertag == "AdminGamerThree"))
                                {
                                    if (Player.IsSignedInToLive)
                                        SignedIn = true;
                                }
                            }

                            bool CheckResult = false;

                            // The fixed codes below apply only in the full game. In trial mode
                            // they stay unclaimed and fall through to the unpack step.
                            if (GameProgress.GetInstance().IsTrial() == false)
                            {
                                if (KeyboardInputResult == "glplock")
                                {
                                    GameProgress.GetInstance().SetGlobalUnlock();
                                    CheckResult = true;
                                    BackToStartScreen();

                                }
                                if (KeyboardInputResult == "right4drive")
                                {
                                    GameProfile.SetLeftHandDrive(false);
                                    CheckResult = true;
                                    BackToStartScreen();
                                }
                                // This code counts as handled even when SeriouslyTopUp returns
                                // false; only a true result returns to the start screen.
                                if (KeyboardInputResult == "nokidding")
                                {
                                    CheckResult = true;
                                    if (GameProfile.SeriouslyTopUp() == true)
                                        BackToStartScreen();
                                }
                                if (KeyboardInputResult == "left4drive")
                                {
                                    GameProfile.SetLeftHandDrive(true);
                                    CheckResult = true;
                                    BackToStartScreen();
                                }
                                if (KeyboardInputResult == "glpaintjob")
                                {
                                    GameProfile.FullPaint();
                                    CheckResult = true;
                                    BackToStartScreen();
                                }
                                if (KeyboardInputResult == "nosatnav")
                                {
                                    GameProfile.SetSecondBest();
                                    CheckResult = true;
                                    BackToStartScreen();
                                }
                                if (KeyboardInputResult == "blueoyster")
                                {
                                    GameProfile.SetBlueOyster();
                                    CheckResult = true;
                                    BackToStartScreen();
                                }

                            }

                            // The debug code is marked as handled whether or not the gamer is an
                            // admin, so it never reaches the unpack step and never raises
                            // SecurityLock.
                            if (KeyboardInputResult == "dbg")
                            {
                                // we need to be signed in (atleast) to go to debug mode!
                                if (SignedIn == true)
                                {
                                    GameStateStackRequest Request = new GameStateStackRequest();

                                    GameStateDebug DebugState = new GameStateDebug();
                                    Request.State = DebugState;
                                    Request.Action = GameStateAction.Push;
                                    GameStateStack.GetInstance().AddCommand(Request);
                                }
                                CheckResult = true;
                            }

                            // GLP messages
                            if (SignedIn == true)
                            {
                                // The input needs more than five characters: four for the prefix,
                                // one skipped separator and at least one message character. For
                                // example "motd Hello" sends key "motd" with "Hello". A longer
                                // tail is cut to its first 60 characters.
                                if( KeyboardInputResult.Length > 5)
                                {
                                    if( (KeyboardInputResult.Substring(0,4) == "motd") ||
                                        (KeyboardInputResult.Substring(0,4) == "motw") ||
                                        (KeyboardInputResult.Substring(0,4) == "motm"))
                                    {
                                        // max length 60 characters
                                        String SubString = KeyboardInputResult.Substring(5);

                                        if( SubString.Length > 60 )
                                            SubString = SubString.Substring(0,60);

                                        // The four-letter prefix itself is passed as the message
                                        // key, so "motw" and "motm" post under their own keys.
                                        LorvoTec.HighscoreComponent.Global.SetNewGlobalMessage(KeyboardInputResult.Substring(0,4), SubString);
                                        CheckResult = true;
                                        BackToStartScreen();
                                    }
                                }
                            }

                            // Only input that no earlier branch claimed is tried as a packed
                            // command. DePack uses a fixed key and fills Comm and Data; a failed
                            // unpack counts toward SecurityLock.
                            if (CheckResult == false)
                            {
                                int Comm = 0;
                                String Data = null;

                                if (SimplePacker.DePack(KeyboardInputResult, "green", ref Comm, ref Data) == true)
                                {
                                    ExecuteCode(Comm, Data, SignedIn);
                                }
                                else
                                {
                                    SecurityLock++;
                                }
                            }
                                                    
                        }
                    }
                }

                // exit
                if (CurrentInput.JustPressed(Buttons.B))
                {
                    // Queues a pop of this screen. The rest of this frame still runs, so a D-pad
                    // press in the same frame still changes a setting.
                    GameStateStackRequest Request = new GameStateStackRequest();
                    Request.Action = GameStateAction.Pop;
                    GameStateStack.GetInstance().AddCommand(Request);
                }

                // reset defaults
                if (CurrentInput.JustPressed(Buttons.X) == true)
                {
                   // X with Back held restores the profile defaults. Because the keyboard check
                   // above uses the same X press, holding Back and both shoulders together does
                   // both.
                   if (CurrentInput.CurState.IsButtonDown(Buttons.Back) == true)
                    {
                        AudioManager.GetInstance().PlayFX("Score10");
                        GameProfile.ResetDefaults();
                    }
                }

                // movement
                InputHelperDPad DPad = new InputHelperDPad();
                // A fresh helper each frame, fed only the master pad.
                DPad.Update(CurrentInput);

                if (DPad.m_Right == true)
                {
                    // Left and right stop at 0 and at Count - 1 (6) and play a limit tick there
                    // instead of wrapping.
                    if (m_ItemSelected < m_GroupItems.Count - 1)
                    {
                        AudioManager.GetInstance().PlayFX("MoveSel");
                        m_ItemSelected++;
                    }
                    else
                    {
                        AudioManager.GetInstance().PlayFX("LimitTick");
                    }
                }

                if (DPad.m_Left == true)
                {
                    if (m_ItemSelected > 0)
                    {
                        AudioManager.GetInstance().PlayFX("MoveSel");
                        m_ItemSelected--;
                    }
                    else
                    {
                        AudioManager.GetInstance().PlayFX("LimitTick");
                    }
                }

                if (DPad.m_Up == true)
                {
                    AudioManager.GetInstance().PlayFX("ActionSel");
                    // Up passes -1 to CycleColor and raises volume by 0.2; down passes +1 and
                    // lowers it by 0.2. Item 6 toggles in either direction. Any limit on volume is
                    // up to GameProfile.
                    if (m_ItemSelected < 4)
                    {
                        GameProfile.CycleColor(m_ItemSelected, -1);
                    }
                    if (m_ItemSelected == 4)
                    {
                        GameProfile.ChangeMusicVol(0.2f);
                    }
                    if (m_ItemSelected == 5)
                    {
                        GameProfile.ChangeSfxVol(0.2f);
                    }
                    if (m_ItemSelected == 6)
                    {
                        GameProfile.ToggleAdvCarReport();
                    }
                }

                if (DPad.m_Down == true)
                {
                    AudioManager.GetInstance().PlayFX("ActionSel");
                     if (m_ItemSelected < 4)
                    {
                        GameProfile.CycleColor(m_ItemSelected, 1);
                    }
                    if (m_ItemSelected == 4)
                    {
                        GameProfile.ChangeMusicVol(-0.2f);
                    }
                    if (m_ItemSelected == 5)
                    {
                        GameProfile.ChangeSfxVol(-0.2f);
                    }
                    if (m_ItemSelected == 6)
                    {
                        GameProfile.ToggleAdvCarReport();
                    }
                }

                // Colours the car and name items of groups 0 to 3 from the profile on every frame,
                // so changes from any source, including ResetDefaults, show at once.
                for (int Index = 0; Index < 4; Index++)
                {
                    HudItem CarItem = m_GroupItems[Index].GetItem(m_StrCars[Index]);
                    CarItem.Colour = new Color(GameProfile.GroupColor(Index));
                    CarItem = m_GroupItems[Index].GetItem(m_StrNames[Index]);
                    CarItem.Colour = new Color(GameProfile.GroupColor(Index));
                    m_GroupItems[Index].Text = GameProfile.GroupColorName(Index);
                }


                // Group 6's text and its two report items below are both driven by the same
                // AdvCarReport flag, so exactly one report item is enabled at a time.
                m_GroupItems[6].Text = GameProfile.AdvCarReport() ? "advanced" : "simple";

                UpdateUtilVolume(m_GroupItems[4], GameProfile.MusicVol());
                UpdateUtilVolume(m_GroupItems[5], GameProfile.SfxVol());

                for (int Index = 0; Index < m_GroupItems.Count; Index++)
                {
                    // The selected group is drawn at full alpha and every other group at half.
                    m_GroupItems[Index].Alpha = (Index == m_ItemSelected) ? 1.0f : 0.5f;
                }

                m_GroupItems[6].GetItem("report simple").Enabled = !GameProfile.AdvCarReport();
                m_GroupItems[6].GetItem("report adv").Enabled = GameProfile.AdvCarReport();
            }
        }

        private void UpdateUtilVolume(HudGroupUtil Util, float Volume)
        {
            // The cast requires the group's "Volume" item to be a HudPanelProgress; any other type
            // throws InvalidCastException.
            HudPanelProgress Progress = (HudPanelProgress)(Util.GetItem("Volume"));
            Progress.ProgressValue = Volume;
        }

        public override void Draw()
        {
            m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            m_Page.Draw(m_SpriteBatch, 1.0f);
            m_SpriteBatch.End();
        }

 

        /// <summary>
        /// Nothing runs once SecurityLock has passed 5. Comm 0 unlocks everything when Data is "ul"
        /// and has no admin check. Comm 1 to 5 post a global message keyed "motd", "ban", "uban",
        /// "purge" or "wipe" with Data as the payload, but only when ValidRoot is true; otherwise
        /// they add 10 to SecurityLock. Any other Comm value does nothing.
        /// </summary>
        public void ExecuteCode(int Comm, String Data, bool ValidRoot)
        {
            if (SecurityLock > 5)
                return;

            switch (Comm)
            {
                case 0:
                    {
                        // full unlock
                        if (Data == "ul")
                        {
                            GameProgress.GetInstance().SetGlobalUnlock();
                        }
                    }
                    break;

                case 1:
                    {
                        // high score message of the day
                        if (ValidRoot == true)
                        {
                            LorvoTec.HighscoreComponent.Global.SetNewGlobalMessage("motd", Data);
                        }
                        else
                            SecurityLock += 10;
                    }
                    break;

                case 2:
                    {
                        // gamertag ban
                        if (ValidRoot == true)
                        {
                            LorvoTec.HighscoreComponent.Global.SetNewGlobalMessage("ban", Data);
                        }
                        else
                            SecurityLock += 10;
                    }
                    break;

                case 3:
                    {
                        // gamertag unban
                        if (ValidRoot == true)
                        {
                            LorvoTec.HighscoreComponent.Global.SetNewGlobalMessage("uban", Data);
                        }
                        else
                            SecurityLock += 10;
                    }
                    break;

                case 4:
                    {
                        // purge (table name)
                        if (ValidRoot == true)
                        {
                            LorvoTec.HighscoreComponent.Global.SetNewGlobalMessage("purge", Data);
                        }
                        else
                            SecurityLock += 10;
                    }
                    break;

                case 5:
                    {
                        // purge of SP/VS/GLOBAL
                        if (ValidRoot == true)
                        {
                            LorvoTec.HighscoreComponent.Global.SetNewGlobalMessage("wipe", Data);
                        }
                        else
                            SecurityLock += 10;
                    }
                    break;
            }
        }


        /// <summary>
        /// Queues ClearAndPush of the front screen, then a Push of the menu. Applied in that order,
        /// the stack ends with the menu over the front screen and this screen gone.
        /// </summary>
        private void BackToStartScreen()
        {
            AudioManager.GetInstance().PlayFX("AmbSuccess");

            GameStateStackRequest Request;

            Request = new GameStateStackRequest();
            Request.State = new GameStateGreenFront();
            Request.Action = GameStateAction.ClearAndPush;
            GameStateStack.GetInstance().AddCommand(Request);

            Request = new GameStateStackRequest();
            Request.State = new GameStateMenu();
            Request.Action = GameStateAction.Push;
            GameStateStack.GetInstance().AddCommand(Request);
        }



    }
}
