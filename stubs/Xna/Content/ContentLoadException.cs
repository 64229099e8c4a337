// Stand-in for XNA Framework 3.1: ContentLoadException.
using System;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Only a message constructor here; XNA's also takes an inner exception.
    /// </summary>
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }
    }
}
