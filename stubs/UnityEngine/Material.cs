// Stands in for Unity's UnityEngine.Material (engine stand-in): keeps the properties set on it.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex");
		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
		readonly HashSet<string> keywords = new HashSet<string>();
		internal Renderer owner;

		public Material() { name = "Default-Material"; }
		public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }

		public Material(Material source) {
			name = source.name;
			shader = source.shader;
			colors = new Dictionary<int, Color>(source.colors);
			floats = new Dictionary<int, float>(source.floats);
			textures = new Dictionary<int, Texture>(source.textures);
			offsets = new Dictionary<int, Vector2>(source.offsets);
			keywords = new HashSet<string>(source.keywords);
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor(colorId); } set { SetColor(colorId, value); } }
		public Texture mainTexture { get { return GetTexture(mainTexId); } set { SetTexture(mainTexId, value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset(mainTexId); } set { SetTextureOffset(mainTexId, value); } }

		// An unset colour reads as the shaders' default: white for _Color, black for the others (e.g. _EmissionColor).
		public Color GetColor(int id) => colors.TryGetValue(id, out var c) ? c : id == colorId ? Color.white : Color.black;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public void SetColor(int id, Color value) { colors[id] = value; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }

		public float GetFloat(int id) => floats.TryGetValue(id, out var f) ? f : 0f;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public void SetFloat(int id, float value) { floats[id] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }

		public Texture GetTexture(int id) => textures.TryGetValue(id, out var t) ? t : null;
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public void SetTexture(int id, Texture value) { textures[id] = value; }
		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }

		public Vector2 GetTextureOffset(int id) => offsets.TryGetValue(id, out var o) ? o : Vector2.zero;
		public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
		public void SetTextureOffset(int id, Vector2 value) { offsets[id] = value; }
		public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }

		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
	}
}
