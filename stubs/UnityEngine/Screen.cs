// Stands in for Unity's UnityEngine.Screen and Cursor (engine stand-in): a 1280 x 720 screen.
namespace UnityEngine {
	public static class Screen {
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Cursor {
		public static bool visible { get; set; } = true;
	}
}
