// Stands in for Unity's UnityEngine.Texture and Texture2D (engine stand-in): pixels kept with rows bottom-up, as Unity.
namespace UnityEngine {
	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		Color32[] pixels;

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public Color32[] GetPixels32() => (Color32[])pixels.Clone();

		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
	}
}
