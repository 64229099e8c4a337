// Stand-in for XNA Framework 3.1: ContentTypeReader<T> (reads an asset's .xml file; see ContentManager.Load).
namespace Microsoft.Xna.Framework.Content
{
    //! A subclass with a public parameterless constructor, in any loaded assembly, reads assets of type T.
    public abstract class ContentTypeReader<T>
    {
        protected ContentTypeReader()
        {
        }

        //! Overridden from another assembly as "protected override T Read(ContentReader input, T existingInstance)".
        protected internal abstract T Read(ContentReader input, T existingInstance);
    }
}
