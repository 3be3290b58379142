// Stands in for Unity's UnityEngine.EventSystems.UIBehaviour (engine stand-in): the base of the UI behaviours.
namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
	}
}
