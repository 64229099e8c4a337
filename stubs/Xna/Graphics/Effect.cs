// Stand-in for XNA Framework 3.1: Effect (accepts parameters and passes; draws nothing).
namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect
    {
        //! a stand-in effect; content makes one per asset name, without a file
        internal Effect()
        {
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            CurrentTechnique = Techniques[0];
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }

        //! the first technique until another is set
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin()
        {
        }

        public void End()
        {
        }

        public virtual Effect Clone(GraphicsDevice device)
        {
            return new Effect();
        }
    }
}
