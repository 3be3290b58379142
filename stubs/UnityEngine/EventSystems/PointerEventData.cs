// Stands in for Unity's UnityEngine.EventSystems.BaseEventData and PointerEventData (engine stand-in).
namespace UnityEngine.EventSystems {
	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

		protected EventSystem eventSystem { get; }
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
	}
}
