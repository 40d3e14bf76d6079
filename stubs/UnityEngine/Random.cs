// Stand-in for the Unity engine's Random (the engine is not here): seedable random numbers; the host
// seeds it with 0 on Reset so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        /// <summary>An int from min up to but not including max (min when max is not above it).</summary>
        public static int Range(int min, int max)
        {
            return max > min ? rng.Next(min, max) : min;
        }

        /// <summary>A float from min to max, both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * (rng.Next(0, 16777217) / 16777216f);
        }
    }
}
