// Stands in for Unity's UnityEngine.UI.Selectable and Button (engine stand-in): the host clicks through onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : UIBehaviour {
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}
}
