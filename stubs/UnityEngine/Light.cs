// Stands in for Unity's UnityEngine.Light (engine stand-in): no lighting, the state the game sets.
namespace UnityEngine {
	public class Light : Behaviour {
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
	}
}
