using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace LorvoTec
{
    //! a named node of a data doc: a text value and a list of child nodes
    public class PropertyNode
    {
        //! the node's name (the element's tag in the doc)
        string m_Name;

        //! the node's value as text; parsed by the getter called
        string m_Value;

        //! the child nodes, in doc order
        List<PropertyNode> m_Children;

        //! ctor: an unnamed node with no value and no children
        public PropertyNode()
        {
            m_Name = "";
            m_Value = "";
            m_Children = new List<PropertyNode>();
        }

        //! return the name
        public string GetName()
        {
            return m_Name;
        }

        //! set the name
        public void SetName(string Name)
        {
            m_Name = Name;
        }

        //! the child nodes, in doc order
        public IEnumerable<PropertyNode> Children()
        {
            return m_Children;
        }

        //! the first child with this name (case-sensitive), or null when there is none
        public PropertyNode FindChildByName(string Name)
        {
            foreach (PropertyNode child in m_Children)
            {
                if (child.m_Name == Name)
                {
                    return child;
                }
            }
            return null;
        }

        //! add a child at the end
        public void AddChild(PropertyNode Child)
        {
            m_Children.Add(Child);
        }

        //! add a child holding an int
        public void AddIntChild(string Name, int Value)
        {
            AddValueChild(Name, Value.ToString(CultureInfo.InvariantCulture));
        }

        //! add a child holding a bool
        public void AddBoolChild(string Name, bool Value)
        {
            AddValueChild(Name, Value.ToString(CultureInfo.InvariantCulture));
        }

        //! add a child holding a string
        public void AddStringChild(string Name, string Value)
        {
            AddValueChild(Name, Value);
        }

        //! the value as an int
        public int GetInt()
        {
            return int.Parse(m_Value, CultureInfo.InvariantCulture);
        }

        //! the value as a float
        public float GetFloat()
        {
            return float.Parse(m_Value, CultureInfo.InvariantCulture);
        }

        //! the value as a bool ("true" or "false", any case)
        public bool GetBool()
        {
            return bool.Parse(m_Value);
        }

        //! the value as text
        public string GetString()
        {
            return m_Value;
        }

        //! the value as a Vector2 written "x y"
        public Vector2 GetVector2()
        {
            string[] parts = m_Value.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
            return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        //! set the value to a float
        public void SetFloat(float Value)
        {
            m_Value = Value.ToString(CultureInfo.InvariantCulture);
        }

        //! set the value to a Vector2, written "x y"
        public void SetVector2(Vector2 Value)
        {
            m_Value = Value.X.ToString(CultureInfo.InvariantCulture) + " " + Value.Y.ToString(CultureInfo.InvariantCulture);
        }

        //! set the value as text (used by the doc reader)
        internal void SetValue(string Value)
        {
            m_Value = Value;
        }

        //! add a child with a name and a text value
        void AddValueChild(string Name, string Value)
        {
            PropertyNode child = new PropertyNode();
            child.m_Name = Name;
            child.m_Value = Value;
            m_Children.Add(child);
        }
    }
}
