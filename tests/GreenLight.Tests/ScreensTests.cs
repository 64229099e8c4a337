using System.IO;
using System.Linq;
using GreenLightProject;
using GreenLightProject.GameGraph;
using GreenLightProject.GameStates;
using LorvoTec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GreenLight.Tests
{
    // The screens of the main menu beside the game: hi-scores, achievements, customise, end titles,
    // and the error and debug screens.
    public class ScreensTests
    {
        // Main menu entries (Data\MainMenu); the title leaves entry 1 selected, a screen left
        // for the menu its own.
        const int HighScores = 4, AchievementsEntry = 5, Customise = 6, Quit = 8;

        static void Open(GameDriver Driver, int Entry, int Selected = 1)
        {
            for (int i = Selected; i < Entry; i++)
            {
                Driver.Press(Buttons.DPadDown);
            }
            Driver.Press(Buttons.A);
            Driver.Tick(1);
        }

        // The unlock code (command 0, data "ul") packed with the key "green" as SimplePacker reads it.
        const string Unlock = "v0e8";

        // Enters a code on the customise screen: X with both shoulders opens the keyboard.
        static void EnterCode(GameDriver Driver, string Code)
        {
            Guide.SimulateKeyboardText = Code;
            Driver.Press(Buttons.X | Buttons.LeftShoulder | Buttons.RightShoulder);
            Driver.Tick(1);
        }

        [Fact]
        public void HiScoresBrowseListsWipesAndPlaysAMap()
        {
            using (GameDriver Driver = new GameDriver())
            {
                // The global list of map 3 is the high-score component's leaderboard 3, as loaded.
                string Saves = Path.Combine(Driver.Storage, GameProgress.GetTitle());
                File.WriteAllText(Path.Combine(Saves, "Highscores.txt"), "3\tSomeone\t1234\thi\n");
                HighscoreComponent.Global.DoLoadFromDisk();
                GLPMain.GetHiScoreTable("Survival3").AddEntry(new HighScoreTableEntry { Name = "Gone", Score = 99999, Data = 3 });

                Open(Driver, HighScores);
                Assert.Equal(GamerPresenceMode.AtMenu, GameDriver.Presence());

                // Map 1 is locked in the trial: A stays here.
                Driver.Press(Buttons.A);
                Driver.Tick(1);
                Assert.Equal(GamerPresenceMode.AtMenu, GameDriver.Presence());

                Driver.Press(Buttons.DPadRight);
                Driver.Press(Buttons.DPadRight);
                Driver.Press(Buttons.Y);
                Assert.Equal("Someone", GameStateHiScores.m_HighScoreBuffer[0].Gamer);

                // X with Back held wipes map 3's table back to the defaults and saves it.
                Driver.Press(Buttons.X | Buttons.Back);
                Driver.WaitThreads();
                HighScoreTableSimple Table = GLPMain.GetHiScoreTable("Survival3");
                Assert.True(File.Exists(Path.Combine(Saves, "HiScores_Survival3.xml")));
                Table.Load();
                Assert.DoesNotContain(Enumerable.Range(0, Table.Count()), i => Table.Entry(i).Name == "Gone");

                // B goes back to the menu, where high scores is still selected; A there plays map 3.
                Driver.Press(Buttons.B);
                Driver.TickUntil(() => GameDriver.Presence() == (GamerPresenceMode)46, 10);
                Open(Driver, HighScores, HighScores);
                Driver.Press(Buttons.DPadRight);
                Driver.Press(Buttons.DPadRight);
                Driver.Press(Buttons.A);
                Driver.Tick(2);
                Assert.Equal("Data\\SurvivalData3", GameStateGreenSurvival.SurvivalDataFile);
                Assert.Equal(3, GameStateGreenSurvival.SurvivalMapIndex);
                Assert.Equal(GamerPresenceMode.SurvivalMode, GameDriver.Presence());
            }
        }

        [Fact]
        public void AchievementsGridResetsWithXAndBack()
        {
            using (GameDriver Driver = new GameDriver())
            {
                Achievements.GetInstance().Activate("chain_10");
                Achievements.GetInstance().AddProgress("cars_home", 5);
                Open(Driver, AchievementsEntry);
                Assert.Equal((GamerPresenceMode)38, GameDriver.Presence());

                Driver.Press(Buttons.DPadDown);
                Driver.Press(Buttons.DPadRight);
                Driver.Press(Buttons.X | Buttons.Back);
                Assert.All(Achievements.GetInstance().List, a => Assert.False(a.Tick));
                Assert.Equal(0, Achievements.GetInstance().List[0].Progress);

                Driver.Press(Buttons.B);
                Driver.TickUntil(() => GameDriver.Presence() == (GamerPresenceMode)46, 10);
            }
        }

        [Fact]
        public void CustomiseChangesAreSavedOnLeavingAndXBackRestoresDefaults()
        {
            using (GameDriver Driver = new GameDriver())
            {
                GameProfile.ResetDefaults();
                Vector4 Colour = GameProfile.GroupColor(0);
                GameProfile.UpgradeCompetenceLevel(2);
                Open(Driver, Customise);
                Assert.Equal(GamerPresenceMode.Shopping, GameDriver.Presence());

                Driver.Press(Buttons.DPadDown);
                Assert.NotEqual(Colour, GameProfile.GroupColor(0));
                for (int i = 0; i < 4; i++)
                {
                    Driver.Press(Buttons.DPadRight);
                }
                Driver.Press(Buttons.DPadDown);
                Driver.Press(Buttons.DPadRight);
                Driver.Press(Buttons.DPadDown);
                Driver.Press(Buttons.DPadRight);
                Driver.Press(Buttons.DPadUp);

                // B leaves and saves the profile.
                Driver.Press(Buttons.B);
                Driver.Tick(1);
                Driver.WaitThreads();
                GameProfile.ResetDefaults();
                GameProfile.GetInstance().Load();
                Assert.NotEqual(Colour, GameProfile.GroupColor(0));
                Assert.Equal(0.8f, GameProfile.MusicVol(), 3);
                Assert.True(GameProfile.AdvCarReport());
                Assert.Equal(2, GameProfile.CompetenceLevel());

                // X with Back held puts the defaults back; the menu still has customise selected.
                Open(Driver, Customise, Customise);
                Driver.Press(Buttons.X | Buttons.Back);
                Assert.Equal(Colour, GameProfile.GroupColor(0));
                Assert.Equal(1.0f, GameProfile.MusicVol());
                Assert.False(GameProfile.AdvCarReport());
            }
        }

        [Fact]
        public void AWrongCodeLocksTheCodesAfterSixTries()
        {
            using (GameDriver Driver = new GameDriver())
            {
                Open(Driver, Customise);

                // The plain unlock code is not taken in the trial: five wrong tries.
                for (int i = 0; i < 5; i++)
                {
                    EnterCode(Driver, "glplock");
                }
                Assert.Equal(GamerPresenceMode.Shopping, GameDriver.Presence());

                // After five the packed unlock code still works (Map4 opens in the full game);
                // after a sixth wrong one it does nothing.
                Guide.SimulateTrialMode = false;
                EnterCode(Driver, Unlock);
                Assert.True(GameProgress.GetInstance().IsItemAvailable("Map4"));
                GameProgress.GetInstance().LoadInital("Data\\ProgressDataInit");
                EnterCode(Driver, "nope");
                EnterCode(Driver, Unlock);
                Assert.False(GameProgress.GetInstance().IsItemAvailable("Map4"));
            }
        }

        [Fact]
        public void TheDebugMenuOpensOnlyForANamedAdminOnLive()
        {
            using (GameDriver Driver = new GameDriver())
            {
                // Player1 is no admin: dbg does nothing.
                Open(Driver, Customise);
                EnterCode(Driver, "dbg");
                Driver.Press(Buttons.A);
                Assert.False(Debug.GetInstance().Active);

                // An admin gamertag signed in to Live: dbg opens the debug menu, where A switches
                // the debug console on and off, and B goes back to customise.
                SignedInGamer.SimulateSignIn(PlayerIndex.One, "AdminGamerTwo", true);
                EnterCode(Driver, "dbg");
                Driver.Press(Buttons.A);
                Assert.True(Debug.GetInstance().Active);
                Driver.Press(Buttons.A);
                Assert.False(Debug.GetInstance().Active);
                Driver.Press(Buttons.B);
                Driver.Tick(1);
                Vector4 Colour = GameProfile.GroupColor(0);
                Driver.Press(Buttons.DPadDown);
                Assert.NotEqual(Colour, GameProfile.GroupColor(0));
            }
        }

        [Fact]
        public void TheEndTitlesSkipRetailPagesInTrialAndExitAfterTheLast()
        {
            using (GameDriver Driver = new GameDriver())
            {
                Open(Driver, Quit);
                Assert.Equal(GamerPresenceMode.WatchingCredits, GameDriver.Presence());

                // A quits only the full game. The trial shows two pages of 4 s (credits and the
                // demo page, not the retail one), then the program exits.
                Driver.Press(Buttons.A);
                Driver.Tick(470);
                Assert.False(HighscoreComponent.Finalised);
                Driver.TickUntil(() => HighscoreComponent.Finalised, 30);
            }
        }

        [Fact]
        public void EndTitlesBReturnsToTheMenuAndAQuitsTheFullGame()
        {
            using (GameDriver Driver = new GameDriver())
            {
                Guide.SimulateTrialMode = false;
                Open(Driver, Quit);
                Driver.Press(Buttons.B);
                Driver.TickUntil(() => GameDriver.Presence() == (GamerPresenceMode)46, 10);

                Open(Driver, Quit, Quit);
                Assert.Equal(GamerPresenceMode.WatchingCredits, GameDriver.Presence());
                Driver.Press(Buttons.A);
                Driver.Tick(1);
                Assert.True(HighscoreComponent.Finalised);
            }
        }

        [Fact]
        public void ALostControllerHoldsTheScreenUntilItReturns()
        {
            using (GameDriver Driver = new GameDriver())
            {
                Open(Driver, Customise);
                Vector4 Colour = GameProfile.GroupColor(0);
                GamePad.SetState(PlayerIndex.One, new GamePadState());
                Driver.Tick(3);

                // The pad comes back (pressing a button): the error screen keeps the input from
                // the screen under it until Start.
                Driver.Press(Buttons.DPadDown);
                Assert.Equal(Colour, GameProfile.GroupColor(0));
                Driver.Press(Buttons.Start);
                Driver.Tick(1);
                Driver.Press(Buttons.DPadDown);
                Assert.NotEqual(Colour, GameProfile.GroupColor(0));
            }
        }

        // With no storage device the error screen comes up over the logo: A selects a device
        // again, X goes on without one.
        [Theory]
        [InlineData(Buttons.A, StorageState.OK)]
        [InlineData(Buttons.X, StorageState.NoStorage)]
        public void NoStorageAsksToSelectOrGoOnWithout(Buttons Button, StorageState Result)
        {
            Guide.SimulateNoStorageDevice = true;
            using (GameDriver Driver = new GameDriver(false))
            {
                Driver.Tick(1);
                Assert.Equal(StorageState.NoStorageError, StorageManager.GetInstance().State);

                Guide.SimulateNoStorageDevice = false;
                GamePad.SetState(PlayerIndex.One, GameDriver.Pad(Button));
                Driver.Tick(3);
                Assert.Equal(Result, StorageManager.GetInstance().State);
            }
        }
    }
}
