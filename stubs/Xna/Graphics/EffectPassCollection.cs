// Stand-in for XNA Framework 3.1: EffectPassCollection (a stand-in technique has every pass asked for).
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        List<EffectPass> m_List = new List<EffectPass>();

        internal EffectPassCollection()
        {
            EnsureCount(1);
        }

        public int Count { get { return m_List.Count; } }

        public EffectPass this[int index]
        {
            get
            {
                EnsureCount(index + 1);
                return m_List[index];
            }
        }

        public EffectPass this[string name]
        {
            get
            {
                foreach (EffectPass p in m_List)
                {
                    if (p.Name == name)
                    {
                        return p;
                    }
                }
                EffectPass added = new EffectPass(name);
                m_List.Add(added);
                return added;
            }
        }

        internal void EnsureCount(int count)
        {
            while (m_List.Count < count)
            {
                m_List.Add(new EffectPass("P" + m_List.Count));
            }
        }

        public IEnumerator<EffectPass> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
    }
}
