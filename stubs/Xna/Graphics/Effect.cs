// Stand-in for XNA Framework 3.1: Effect (named parameters keep their values; draws nothing).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : GraphicsResource
    {
        EffectTechnique m_CurrentTechnique;

        //! a stand-in effect; content makes one per asset name, without a file
        internal Effect(GraphicsDevice graphicsDevice, string name)
            : base(graphicsDevice)
        {
            Name = name;
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
        }

        protected Effect(GraphicsDevice graphicsDevice, Effect cloneSource)
            : this(graphicsDevice, cloneSource.Name)
        {
            foreach (EffectParameter p in cloneSource.Parameters)
            {
                Parameters[p.Name].CopyFrom(p);
            }
            foreach (EffectTechnique t in cloneSource.Techniques)
            {
                Techniques[t.Name].Passes.EnsureCount(t.Passes.Count);
            }
            if (cloneSource.m_CurrentTechnique != null)
            {
                m_CurrentTechnique = Techniques[cloneSource.m_CurrentTechnique.Name];
            }
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }

        //! the first technique until another is set
        public EffectTechnique CurrentTechnique
        {
            get
            {
                if (m_CurrentTechnique == null)
                {
                    m_CurrentTechnique = Techniques[0];
                }
                return m_CurrentTechnique;
            }
            set { m_CurrentTechnique = value; }
        }

        public bool IsActive { get; private set; }

        public void Begin()
        {
            IsActive = true;
        }

        public void Begin(SaveStateMode saveStateMode)
        {
            IsActive = true;
        }

        public void End()
        {
            IsActive = false;
        }

        public void CommitChanges()
        {
        }

        public virtual Effect Clone(GraphicsDevice device)
        {
            return new Effect(device, this);
        }
    }
}
