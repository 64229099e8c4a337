// Stand-in for XNA Framework 3.1: GamerPresenceMode.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
        AtMenu = 1,
        GameOver = 18,
        LocalCoOp = 22,
        LocalVersus = 23,
        None = 28,
        Racing = 37,
        ScenarioMode = 38,
        Shopping = 42,
        Stage = 44,
        StoryMode = 46,
        SurvivalMode = 48,
        WastingTime = 56,
        WatchingCredits = 57
    }
}
