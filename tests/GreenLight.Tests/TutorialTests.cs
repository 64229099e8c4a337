using GreenLightProject.GameGraph;
using GreenLightProject.GameStates;
using LorvoTec;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GreenLight.Tests
{
    // The tutorial the menu starts, with its hint groups in sight.
    class TutorialProbe : GameStateGreenTutorial
    {
        public bool Shows(string Group)
        {
            return GetHudPage().FindItemsByGroup(Group).TrueForAll(i => i.Enabled);
        }
    }

    // The tutorial played from the main menu.
    public class TutorialTests
    {
        // Up from single player to the tutorial entry, A; the tutorial's first step takes the pad away.
        static void StartTutorial(GameDriver Driver)
        {
            TrafficLightManager.PlayerEnabled = true;
            Driver.Press(Buttons.DPadUp);
            Driver.Press(Buttons.A);
            Driver.TickUntil(() => !TrafficLightManager.PlayerEnabled, 10);
        }

        [Fact]
        public void TheTutorialRunsToItsEndWhenThePadDoesWhatEachStepWaitsFor()
        {
            using (GameDriver Driver = new GameDriver())
            {
                StartTutorial(Driver);

                TutorialProbe Tutorial = new TutorialProbe();
                Driver.Start(Tutorial);

                // Welcome waits for A, with the pad off the light; A brings the ring and the next hint.
                Driver.TickUntil(() => Tutorial.Shows("PressA"), 300);
                Assert.True(Tutorial.Shows("Welcome"));
                Assert.False(TrafficLightManager.PlayerEnabled);
                Driver.Press(Buttons.A);
                Driver.TickUntil(() => Tutorial.Shows("Select"), 120);
                Assert.True(TrafficLightManager.PlayerEnabled);
                Assert.False(Tutorial.Shows("Welcome"));

                // The switch hint holds through two switches and a long wait; the third passes it.
                Driver.TickUntil(() => Tutorial.Shows("Switch"), 600);
                Driver.Press(Buttons.A);
                Driver.Press(Buttons.A);
                Driver.Tick(1200);
                Assert.True(Tutorial.Shows("Switch"));
                Assert.False(Tutorial.Shows("Cars"));
                Driver.Press(Buttons.A);
                Driver.TickUntil(() => Tutorial.Shows("Cars"), 120);

                // Cars come; switching gets all sixteen home, then the queue hint waits for A.
                Driver.TickUntil(() =>
                {
                    Driver.Press(Buttons.A);
                    Driver.Tick(60);
                    return Tutorial.Shows("Queues");
                }, 300);
                Assert.Equal(16, Tutorial.ScoredCars());
                Driver.TickUntil(() => Tutorial.Shows("PressA"), 300);
                Driver.Press(Buttons.A);

                // The last hint's A goes back to the front end and the main menu, where B opens the title.
                Driver.TickUntil(() => Tutorial.Shows("Done") && Tutorial.Shows("PressA"), 300);
                Driver.Press(Buttons.A);
                Driver.TickUntil(() => !GameStateStack.GetInstance().IsTop(Tutorial), 300);
                Driver.Tick(1);
                Driver.Press(Buttons.B);
                Driver.TickUntil(() => GameDriver.Presence() == GamerPresenceMode.AtMenu, 10);
            }
        }

        [Fact]
        public void BackLeavesTheTutorialAndASurvivalGameAfterItTakesThePad()
        {
            using (GameDriver Driver = new GameDriver())
            {
                StartTutorial(Driver);
                Driver.Tick(60);
                Driver.Press(Buttons.Back);
                Assert.False(TrafficLightManager.PlayerEnabled);

                // Single player, then map 3 from the lobby; A switches the selected light.
                Driver.Press(Buttons.DPadDown);
                Driver.Press(Buttons.A);
                Driver.TickUntil(() => GameDriver.Presence() == GamerPresenceMode.SurvivalMode, 10);
                Driver.Press(Buttons.A);
                Driver.Tick(300);
                int Switches = TrafficLight.TotalSwitchCount;
                Driver.Press(Buttons.A);
                Assert.Equal(Switches + 1, TrafficLight.TotalSwitchCount);
            }
        }
    }
}
