// Stands in for Unity's UnityEngine.Time (engine stand-in): the host's frames make the time.
namespace UnityEngine {
	public static class Time {
		internal static double timeAsDouble;
		static float delta, unscaledDelta, scale = 1f;
		static int frames;

		public static float time => (float)timeAsDouble;
		public static float deltaTime => delta;
		public static float unscaledDeltaTime => unscaledDelta;
		internal static int frameCount => frames;

		public static float timeScale {
			get { return scale; }
			set { scale = value; }
		}

		internal static void Advance(float step) {
			frames++;
			unscaledDelta = step;
			// There is no maximumDeltaTime cap as in Unity, so a long step passes through whole.
			delta = step * scale;
			timeAsDouble += delta;
		}

		internal static void Reset() {
			timeAsDouble = 0;
			delta = unscaledDelta = 0;
			scale = 1f;
			frames = 0;
		}
	}
}
