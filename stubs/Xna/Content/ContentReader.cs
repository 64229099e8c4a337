// Stand-in for XNA Framework 3.1: ContentReader (reads the asset's file; made by the ContentManager).
using System.IO;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class ContentReader : BinaryReader
    {
        internal ContentReader(Stream input)
            : base(input)
        {
        }
    }
}
