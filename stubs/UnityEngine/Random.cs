// Stand-in for the Unity engine: Random (one seedable generator).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // 0..1, both ends included.
        public static float value => rng.Next(0, 16777217) / 16777216f;

        // max excluded; min when min == max; (max, min] when max < min.
        public static int Range(int min, int max) =>
            max > min ? min + rng.Next(max - min) : max < min ? min - rng.Next(min - max) : min;

        // max included.
        public static float Range(float min, float max) => min + (max - min) * value;

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
