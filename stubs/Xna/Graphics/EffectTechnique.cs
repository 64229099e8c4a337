// Stand-in for XNA Framework 3.1: EffectTechnique.
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectTechnique
    {
        internal EffectTechnique()
        {
            Passes = new EffectPassCollection();
        }

        public EffectPassCollection Passes { get; private set; }
    }
}
