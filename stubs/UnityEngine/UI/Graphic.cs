// Stands in for Unity's UnityEngine.UI.Graphic, Text and Image (engine stand-in): no drawing, the state the game sets.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		static Material defaultGraphicMaterial;
		Material m_Material;

		public Color color { get; set; } = Color.white;

		// As Unity: the shared default UI material when none is set.
		public Material material {
			get {
				if (m_Material) return m_Material;
				if (!defaultGraphicMaterial) defaultGraphicMaterial = new Material { name = "Default UI Material" };
				return defaultGraphicMaterial;
			}
			set { m_Material = value; }
		}
	}

	public class Text : Graphic {
		public string text { get; set; } = "";
	}

	public class Image : Graphic {
		public Sprite sprite { get; set; }
	}
}
