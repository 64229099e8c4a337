// Stand-in for XNA Framework 3.1: EffectParameterCollection (a stand-in effect has every parameter asked for).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectParameterCollection
    {
        Dictionary<string, EffectParameter> m_Parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        //! the stand-in has no shader file, so any name gives a parameter, the same one each time
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!m_Parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    m_Parameters[name] = parameter;
                }
                return parameter;
            }
        }
    }
}
