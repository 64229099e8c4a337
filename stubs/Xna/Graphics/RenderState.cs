// Stand-in for XNA Framework 3.1: RenderState (stores the state set, draws nothing).
namespace Microsoft.Xna.Framework.Graphics
{
    public class RenderState
    {
        internal RenderState()
        {
        }

        public bool AlphaBlendEnable { get; set; }
    }
}
