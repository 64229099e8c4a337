// Stand-in for XNA Framework 3.1: EffectPass.
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectPass
    {
        internal EffectPass()
        {
        }

        /// <summary>
        /// Begin sets no shader or render state here, unlike XNA, where it applies the pass to the
        /// device.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }
    }
}
