// Stand-in for XNA Framework 3.1: EffectPassCollection (a stand-in technique has every pass asked for).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectPassCollection
    {
        List<EffectPass> m_List = new List<EffectPass>();

        internal EffectPassCollection()
        {
        }

        //! index i exists once asked for
        public EffectPass this[int index]
        {
            get
            {
                while (m_List.Count <= index)
                {
                    m_List.Add(new EffectPass());
                }
                return m_List[index];
            }
        }
    }
}
