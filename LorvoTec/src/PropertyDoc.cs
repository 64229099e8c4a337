namespace LorvoTec
{
    //! a data doc: a tree of PropertyNodes, loaded with ContentManager.Load<PropertyDoc>
    public class PropertyDoc
    {
        //! the root node (the doc's root element)
        PropertyNode m_Root;

        //! ctor: a doc over a root node
        public PropertyDoc(PropertyNode Root)
        {
            m_Root = Root;
        }

        //! return the root node
        public PropertyNode GetRoot()
        {
            return m_Root;
        }
    }
}
