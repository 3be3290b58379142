// Stands in for Unity's UnityEngine.CanvasGroup (engine stand-in).
namespace UnityEngine {
	public class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
	}
}
