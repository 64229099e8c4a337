/*
 * Shows the result of a versus round: win and lose titles, each team's score from
 * GameStateGreenSurvivalVS.TeamParty, and a name and icon panel for each joined controller.
 * Team0Win must be set before DoInit, which reads it once to fill the titles, disable the winning
 * team's start group and choose the pan of the end cue. Update refreshes the player panels
 * whenever profiles change. While this screen is on top, players of the map-selecting team can
 * press Start to replace the finished round with a lobby.
 */
using System;
using LorvoTec;
using LorvoTec.Hud;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace GreenLightProject.GameStates
{
    class GameStateEndRoundVS : GameStateBase
    {
        SpriteBatch m_SpriteBatch;
        HudPage m_Page;
        HudGroupUtil[] m_PlayerHuds;

        /// <summary>
        /// Read only in DoInit, so changing it after init has no effect on the screen.
        /// </summary>
        public bool Team0Win;

        public GameStateEndRoundVS()
            : base()
        {
            Team0Win = false;
            m_PlayerHuds = new HudGroupUtil[4];
        }

        protected override void DoInit()
        {
            GamerHelper.SetPresence(GamerPresenceMode.Racing);
            m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);

            // Hud
            PropertyDoc doc = PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\GameOverVSHudLayout");
            m_Page = HudPage.LoadFromDoc(doc);
            m_Page.ResetItems();

            HudText Result0 = (HudText)m_Page.FindItemByName("ResultTitle0");
            HudText Result1 = (HudText)m_Page.FindItemByName("ResultTitle1");
            HudGroupUtil Start0 = new HudGroupUtil(m_Page, "Team0Start", "");
 
            HudGroupUtil Start1 = new HudGroupUtil(m_Page, "Team1Start", "");

            // Pan for the end cue: -100 when team 1 wins and 100 when team 0 wins.
            int BalanceMod = -100;
            if (Team0Win)
            {
                Result0.Text = "Win!";
                Result1.Text = "Lose!";
                Start0.Enabled = false;
                BalanceMod = 100;
            }
            else
            {
                Result0.Text = "Lose!";
                Result1.Text = "Win!";
                Start1.Enabled = false;
            }
            HudText Score0 = (HudText)m_Page.FindItemByName("Score0");
            HudText Score1 = (HudText)m_Page.FindItemByName("Score1");
            StringFormat Format0 = Score0.GetFormat();
            Format0.Reset();
            Format0.AddFormatInt(GameStateGreenSurvivalVS.TeamParty[0].Score,-1);
            
            StringFormat Format1 = Score1.GetFormat();
            Format1.Reset();
            Format1.AddFormatInt(GameStateGreenSurvivalVS.TeamParty[1].Score,-1);
            
            for (int PlayerIndex = 0; PlayerIndex < 4; PlayerIndex++)
            {
                // The groups "Player1" to "Player4" fill slots 0 to 3. UpdatePlayers indexes these
                // slots by controller index, not by party order.
                m_PlayerHuds[PlayerIndex] = new HudGroupUtil(m_Page,"Player" + (PlayerIndex+1).ToString(),"Name");
            }

            UpdatePlayers();

            AudioManager.GetInstance().PlayFXCuePan("EndGame", BalanceMod);
        }

        /// <summary>
        /// Hides all four panels, then shows one panel per party member at m_PlayerHuds[InputIndex]
        /// with that device's profile name and icon. InputIndex must be 0 to 3; two members on one
        /// device write to the same panel, and the last one wins.
        /// </summary>
        void UpdatePlayers()
        {
            for (int Index = 0; Index < 4; Index++)
            {
                m_PlayerHuds[Index].Enabled = false;
            }

            for (int Index = 0; Index < GameStateGreenSurvival.PlayerParty.Count; Index++)
            {
                int DeviceIndex = GameStateGreenSurvival.PlayerParty[Index].InputIndex;
                PlayerProfile Profile = PlayerProfileManager.GetInstance().Profile(DeviceIndex);

                m_PlayerHuds[DeviceIndex].Enabled = true;
                m_PlayerHuds[DeviceIndex].Text = Profile.Name;

                HudPanel Icon = (HudPanel)(m_PlayerHuds[DeviceIndex].GetItem("Icon"));
                Icon.SetTexture(Profile.Icon);
            }
        }

        public override void Update(float fDeltaTime)
        {
            // Runs even when this screen is not on top, so the panels are current when it becomes
            // visible again.
            if (PlayerProfileManager.GetInstance().HasChanged == true)
                UpdatePlayers();

            if (GameStateStack.GetInstance().IsTop(this) == true)
            {
                m_Page.Update(fDeltaTime);
            }
            else
                return;

            bool ButtonStartPressed = false;
            bool ButtonBPressed = false;

            InputHelperDPad DPadHelper = new InputHelperDPad();

            // Only players whose team has MapSelector set are polled. Their presses are OR-ed
            // together, so any one of them can continue.
            foreach (SurvivalPlayer Player in GameStateGreenSurvival.PlayerParty)
            {
                if (GameStateGreenSurvivalVS.TeamParty[Player.TeamIndex].MapSelector == true)
                {
                    InputPlayer CurrentInput = InputManager.GetInstance().DirectPadState(Player.InputIndex);
                    DPadHelper.Update(CurrentInput);
                    ButtonStartPressed |= CurrentInput.JustPressed(Buttons.Start);
                    ButtonBPressed |= CurrentInput.JustPressed(Buttons.B);
                }
            }

            if (ButtonStartPressed == true)
            {
                GameStateLobby LobbyState = new GameStateLobby(); 
      
                // Sets where the lobby goes back to, by full type name, and asks for a full reset
                // when it does.
                LobbyState.m_BackStateType = "GreenLightProject.GameStates.GameStateMenu";
                LobbyState.m_FullResetBack = true;

                GameStateStackRequest Request = new GameStateStackRequest();
                // Pop this screen, then the lobby replaces the finished round. The lobby's back
                // action does a full reset to the main menu.
                Request.Action = GameStateAction.Pop;
                GameStateStack.GetInstance().AddCommand(Request);

                Request = new GameStateStackRequest();
                Request.State = LobbyState;
                Request.Action = GameStateAction.Replace;
                GameStateStack.GetInstance().AddCommand(Request);
            }

       }

        public override void Draw()
        {
            m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            m_Page.Draw(m_SpriteBatch, 1.0f);

            m_SpriteBatch.End();
        }
    }
}
