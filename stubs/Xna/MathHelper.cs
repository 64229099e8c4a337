// Stand-in for XNA Framework 3.1: MathHelper, float helpers and constants.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Fewer members than XNA's MathHelper, which also has Lerp and Pi.
    /// </summary>
    public static class MathHelper
    {
        public const float PiOver2 = (float)(System.Math.PI / 2.0);

        public static float Clamp(float value, float min, float max)
        {
            value = (value > max) ? max : value;
            return (value < min) ? min : value;
        }

        public static float Max(float a, float b)
        {
            return (a > b) ? a : b;
        }

        public static float Min(float a, float b)
        {
            return (a < b) ? a : b;
        }
    }
}
