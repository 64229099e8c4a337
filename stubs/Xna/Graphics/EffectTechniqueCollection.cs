// Stand-in for XNA Framework 3.1: EffectTechniqueCollection (a stand-in effect has every technique asked for).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectTechniqueCollection
    {
        List<EffectTechnique> m_List = new List<EffectTechnique>();

        internal EffectTechniqueCollection()
        {
        }

        //! index i exists once asked for
        public EffectTechnique this[int index]
        {
            get
            {
                while (m_List.Count <= index)
                {
                    m_List.Add(new EffectTechnique());
                }
                return m_List[index];
            }
        }
    }
}
