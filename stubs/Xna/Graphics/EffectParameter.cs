// Stand-in for XNA Framework 3.1: EffectParameter (keeps the value set).
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectParameter
    {
        //! the last value set
        object m_Value;

        internal EffectParameter()
        {
        }

        public void SetValue(float value) { m_Value = value; }
        public void SetValue(Vector2 value) { m_Value = value; }
        public void SetValue(Vector4 value) { m_Value = value; }
        public void SetValue(Matrix value) { m_Value = value; }
        public void SetValue(Texture value) { m_Value = value; }
    }
}
