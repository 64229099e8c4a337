// Stand-in for XNA Framework 3.1: GamerPrivilegeException.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException()
        {
        }

        public GamerPrivilegeException(string message)
            : base(message)
        {
        }

        public GamerPrivilegeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
