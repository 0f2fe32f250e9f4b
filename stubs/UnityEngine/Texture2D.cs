// Stand-in for UnityEngine.Texture2D (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>A picture: its size and the encoded image bytes it was loaded from (no pixels are decoded).</summary>
    public sealed class Texture2D : Object
    {
        internal byte[] encoded;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; internal set; }

        public int height { get; internal set; }
    }
}
