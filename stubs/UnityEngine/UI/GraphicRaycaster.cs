// Stands in for Unity's UnityEngine.UI.GraphicRaycaster (engine stand-in): only enabled, Behaviour's.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class GraphicRaycaster : UIBehaviour {
	}
}
