// Stand-in for XNA Framework 3.1: RenderState (stores the states set, draws nothing).
namespace Microsoft.Xna.Framework.Graphics
{
    public class RenderState
    {
        internal RenderState()
        {
            SourceBlend = Blend.One;
            DestinationBlend = Blend.Zero;
            BlendFunction = BlendFunction.Add;
            CullMode = CullMode.CullCounterClockwiseFace;
            DepthBufferEnable = true;
            DepthBufferWriteEnable = true;
        }

        public bool AlphaBlendEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public BlendFunction BlendFunction { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public CullMode CullMode { get; set; }
        public bool ScissorTestEnable { get; set; }
    }
}
