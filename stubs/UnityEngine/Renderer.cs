// Stands in for Unity's UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer (engine stand-in): no drawing,
// the state the game sets.
namespace UnityEngine {
	public class Renderer : Component {
		Material[] shared = new Material[0];

		public bool enabled { get; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;

		public Material sharedMaterial {
			get { return shared.Length > 0 ? shared[0] : null; }
			set {
				if (shared.Length == 0) shared = new Material[1];
				shared[0] = value;
			}
		}

		// As Unity: reading gives this renderer its own copies of its materials.
		public Material[] materials {
			get {
				if (shared.Length == 0) shared = new Material[1];
				for (int i = 0; i < shared.Length; i++)
					if (!shared[i]) shared[i] = new Material { owner = this };
					else if (shared[i].owner != this) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)", owner = this };
				return (Material[])shared.Clone();
			}
		}

		public Material material {
			get { return materials[0]; }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class SkinnedMeshRenderer : Renderer {
		float[] weights = new float[0];

		public Mesh sharedMesh { get; set; }

		public void SetBlendShapeWeight(int index, float value) {
			if (index >= weights.Length) System.Array.Resize(ref weights, index + 1);
			weights[index] = value;
		}
	}
}
