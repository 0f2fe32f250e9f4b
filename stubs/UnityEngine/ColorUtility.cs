// Stand-in for UnityEngine.ColorUtility (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>Colour to HTML hex text.</summary>
    public static class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color color)
        {
            return Byte(color.r) + Byte(color.g) + Byte(color.b) + Byte(color.a);
        }

        public static string ToHtmlStringRGB(Color color)
        {
            return Byte(color.r) + Byte(color.g) + Byte(color.b);
        }

        private static string Byte(float f)
        {
            return ((int)System.Math.Round(Mathf.Clamp01(f) * 255f)).ToString("X2");
        }
    }
}
