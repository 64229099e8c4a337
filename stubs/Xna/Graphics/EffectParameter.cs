// Stand-in for XNA Framework 3.1: EffectParameter (keeps the value set).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectParameter
    {
        object m_Value;

        internal EffectParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal void CopyFrom(EffectParameter other)
        {
            m_Value = other.m_Value is Array ? ((Array)other.m_Value).Clone() : other.m_Value;
        }

        public void SetValue(bool value) { m_Value = value; }
        public void SetValue(int value) { m_Value = value; }
        public void SetValue(float value) { m_Value = value; }
        public void SetValue(float[] value) { m_Value = value.Clone(); }
        public void SetValue(string value) { m_Value = value; }
        public void SetValue(Vector2 value) { m_Value = value; }
        public void SetValue(Vector2[] value) { m_Value = value.Clone(); }
        public void SetValue(Vector3 value) { m_Value = value; }
        public void SetValue(Vector3[] value) { m_Value = value.Clone(); }
        public void SetValue(Vector4 value) { m_Value = value; }
        public void SetValue(Vector4[] value) { m_Value = value.Clone(); }
        public void SetValue(Matrix value) { m_Value = value; }
        public void SetValue(Matrix[] value) { m_Value = value.Clone(); }
        public void SetValue(Texture value) { m_Value = value; }

        public bool GetValueBoolean() { return (bool)m_Value; }
        public int GetValueInt32() { return (int)m_Value; }
        public float GetValueSingle() { return (float)m_Value; }
        public float[] GetValueSingleArray(int count) { return (float[])m_Value; }
        public string GetValueString() { return (string)m_Value; }
        public Vector2 GetValueVector2() { return (Vector2)m_Value; }
        public Vector3 GetValueVector3() { return (Vector3)m_Value; }
        public Vector4 GetValueVector4() { return (Vector4)m_Value; }
        public Matrix GetValueMatrix() { return (Matrix)m_Value; }
        public Texture2D GetValueTexture2D() { return (Texture2D)m_Value; }
    }
}
