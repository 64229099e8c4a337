// Stand-in for XNA Framework 3.1: GameComponent.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Lacks XNA's Enabled, UpdateOrder and Dispose members.
    /// </summary>
    public class GameComponent : IGameComponent
    {
        public GameComponent(Game game)
        {
            Game = game;
        }

        public Game Game { get; private set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }
}
