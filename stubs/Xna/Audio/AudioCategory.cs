// Stand-in for XNA Framework 3.1: AudioCategory (accepts a volume; plays nothing).
namespace Microsoft.Xna.Framework.Audio
{
    public struct AudioCategory
    {
        public void SetVolume(float volume)
        {
        }
    }
}
