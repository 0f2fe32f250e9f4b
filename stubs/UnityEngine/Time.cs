// Stand-in for UnityEngine.Time (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>The game clock; it moves only when StandIn.Step runs a frame.</summary>
    public static class Time
    {
        private static float scale = 1f;

        internal static double scaledTotal;

        internal static double unscaledTotal;

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float time
        {
            get { return (float)scaledTotal; }
        }

        public static double timeAsDouble
        {
            get { return scaledTotal; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            scale = 1f;
            scaledTotal = 0d;
            unscaledTotal = 0d;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
        }
    }
}
