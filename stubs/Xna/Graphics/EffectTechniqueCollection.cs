// Stand-in for XNA Framework 3.1: EffectTechniqueCollection (a stand-in effect has every technique asked for).
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectTechniqueCollection : IEnumerable<EffectTechnique>
    {
        List<EffectTechnique> m_List = new List<EffectTechnique>();

        internal EffectTechniqueCollection()
        {
        }

        public int Count { get { return m_List.Count; } }

        //! index i exists once asked for; unnamed techniques are called "Technique<i>"
        public EffectTechnique this[int index]
        {
            get
            {
                while (m_List.Count <= index)
                {
                    m_List.Add(new EffectTechnique("Technique" + m_List.Count));
                }
                return m_List[index];
            }
        }

        public EffectTechnique this[string name]
        {
            get
            {
                foreach (EffectTechnique t in m_List)
                {
                    if (t.Name == name)
                    {
                        return t;
                    }
                }
                EffectTechnique added = new EffectTechnique(name);
                m_List.Add(added);
                return added;
            }
        }

        public IEnumerator<EffectTechnique> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
    }
}
