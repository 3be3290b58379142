// Stands in for Unity's UnityEngine.EventSystems.EventSystem (engine stand-in): the current one and its selection.
namespace UnityEngine.EventSystems {
	public class EventSystem : UIBehaviour {
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		void OnEnable() { current = this; }

		void OnDisable() {
			if (current == this) current = null;
		}
	}
}
