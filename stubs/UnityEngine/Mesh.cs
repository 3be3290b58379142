// Stands in for Unity's UnityEngine.Mesh and MeshFilter (engine stand-in): keeps the geometry set on it.
namespace UnityEngine {
	public class Mesh : Object {
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		internal MeshFilter owner;

		public Mesh() { }

		internal Mesh(Mesh source) {
			name = source.name + " Instance";
			verts = source.verts; norms = source.norms; uvs = source.uvs; tris = source.tris;
			blendShapeCount = source.blendShapeCount;
		}

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }

		// Unity reads it from the model; the host sets it on a placeholder mesh.
		public int blendShapeCount { get; set; }

		public void RecalculateNormals() {
			var n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3) {
				var f = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
				n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i].Normalize();
			norms = n;
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }

		// As Unity: a new mesh when none is assigned, else this filter's own copy of the shared one.
		public Mesh mesh {
			get {
				if (!sharedMesh) sharedMesh = new Mesh { owner = this };
				else if (sharedMesh.owner != this) sharedMesh = new Mesh(sharedMesh) { owner = this };
				return sharedMesh;
			}
		}
	}
}
