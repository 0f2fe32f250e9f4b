// Stand-in for UnityEngine.Random (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>The engine's random source; StandIn.Seed makes it repeatable.</summary>
    public static class Random
    {
        private const int Steps = 1 << 24;

        private static System.Random source = new System.Random();

        internal static void Seed(int seed)
        {
            source = new System.Random(seed);
        }

        public static void InitState(int seed)
        {
            Seed(seed);
        }

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (float)(source.Next(Steps + 1) / (double)Steps); }
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int in [min, max): the maximum is excluded (min when they are equal).</summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            return min < max ? source.Next(min, max) : max + 1 + source.Next(min - max);
        }
    }
}
