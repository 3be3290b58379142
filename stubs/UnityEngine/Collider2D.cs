// Stands in for Unity's UnityEngine.Collider2D (engine stand-in): no physics; enabled is Behaviour's.
namespace UnityEngine {
	public class Collider2D : Behaviour {
	}
}
