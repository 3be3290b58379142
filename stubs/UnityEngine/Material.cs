// Stands in for Unity's UnityEngine.Material (engine stand-in): keeps the properties set on it.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Unity's Material has no parameterless constructor and always has a shader, but this one has
	/// no shader.
	/// </summary>
	public class Material : Object {
		static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex");
		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
		readonly HashSet<string> keywords = new HashSet<string>();
		internal Renderer owner;

		public Material() { name = "Default-Material"; }

		public Material(Material source) {
			name = source.name;
			colors = new Dictionary<int, Color>(source.colors);
			floats = new Dictionary<int, float>(source.floats);
			offsets = new Dictionary<int, Vector2>(source.offsets);
			keywords = new HashSet<string>(source.keywords);
		}

		public Vector2 mainTextureOffset { get { return GetTextureOffset(mainTexId); } set { SetTextureOffset(mainTexId, value); } }

		// An unset colour reads as the shaders' default: white for _Color, black for the others (e.g. _EmissionColor).
		public Color GetColor(int id) => colors.TryGetValue(id, out var c) ? c : id == colorId ? Color.white : Color.black;
		public void SetColor(int id, Color value) { colors[id] = value; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }

		public void SetFloat(int id, float value) { floats[id] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }

		public Vector2 GetTextureOffset(int id) => offsets.TryGetValue(id, out var o) ? o : Vector2.zero;
		public void SetTextureOffset(int id, Vector2 value) { offsets[id] = value; }

		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
	}
}
