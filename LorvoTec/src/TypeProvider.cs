using System;

namespace LorvoTec
{
    //! finds the classes that data names, e.g. states to create; the game supplies it
    public abstract class TypeProvider
    {
        //! the type with this full class name, or null
        public abstract Type FindType(string classname);
    }
}
