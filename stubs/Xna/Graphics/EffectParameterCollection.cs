// Stand-in for XNA Framework 3.1: EffectParameterCollection (a stand-in effect has every parameter asked for).
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        List<EffectParameter> m_List = new List<EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        public int Count { get { return m_List.Count; } }

        public EffectParameter this[int index]
        {
            get { return m_List[index]; }
        }

        //! the stand-in has no shader file, so a name not seen yet makes a new parameter
        public EffectParameter this[string name]
        {
            get
            {
                foreach (EffectParameter p in m_List)
                {
                    if (p.Name == name)
                    {
                        return p;
                    }
                }
                EffectParameter added = new EffectParameter(name);
                m_List.Add(added);
                return added;
            }
        }

        public IEnumerator<EffectParameter> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
    }
}
