// Stands in for Unity's UnityEngine.Random (engine stand-in): seeded with a fixed value, so a run repeats.
namespace UnityEngine {
	public static class Random {
		static System.Random rnd = new System.Random(0);

		internal static void Reseed() { rnd = new System.Random(0); }

		// [0, 1], both ends included.
		public static float value => (float)(rnd.Next(16777217) / 16777216.0);

		public static int Range(int min, int max) {
			if (min == max) return min;
			return min < max ? rnd.Next(min, max) : rnd.Next(max + 1, min + 1);
		}

		public static float Range(float min, float max) => min + (max - min) * value;
	}
}
