// Stand-in for Unity's UnityEngine.Random (the Unity engine cannot be had here): a seedable random source (seed 0 until InitState).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random(0);

        public static void InitState(int seed) => _random = new System.Random(seed);

        public static float value => (float)_random.NextDouble();

        public static int Range(int min, int max) => min + (int)((max - (long)min) * _random.NextDouble());

        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
