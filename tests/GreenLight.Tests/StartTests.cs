using GreenLightProject;
using LorvoTec;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GreenLight.Tests
{
    // The program as a player starts it: logo, title, main menu and back.
    public class StartTests
    {
        [Fact]
        public void TheLogoLeadsToTheTitleAButtonToTheMainMenuAndBBack()
        {
            using (GameDriver Driver = new GameDriver(false))
            {
                Driver.Game.Tick();
                Assert.Equal((GamerPresenceMode)56, GameDriver.Presence());

                // The logo holds for 12 s (720 ticks), then the title; the start-up load has filled
                // the modes, their tables and the progress items.
                Driver.Tick(700);
                Assert.Equal((GamerPresenceMode)56, GameDriver.Presence());
                Driver.WaitThreads();
                Driver.TickUntil(() => GameDriver.Presence() == GamerPresenceMode.AtMenu, 100);
                Assert.Equal(5, GLPMain.GetGameDataList().Count);
                Assert.All(GLPMain.GetHiScoreTableList(), t => Assert.Equal(10, t.Count()));
                Assert.Equal(5, GLPMain.GetHiScoreTableList().Count);
                Assert.True(GameProgress.GetInstance().IsItemAvailable("Map3"));
                Assert.False(GameProgress.GetInstance().IsItemAvailable("Map1"));

                Driver.Press(Buttons.A);
                Driver.TickUntil(() => GameDriver.Presence() == (GamerPresenceMode)46, 10);
                Driver.Press(Buttons.B);
                Driver.TickUntil(() => GameDriver.Presence() == GamerPresenceMode.AtMenu, 10);
            }
        }
    }
}
