// Stand-in for XNA Framework 3.1: GamerPrivilegeException.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivilegeException : Exception
    {
    }
}
