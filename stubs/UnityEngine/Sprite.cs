// Stands in for Unity's UnityEngine.Sprite (engine stand-in): a named asset.
namespace UnityEngine {
	public class Sprite : Object {
	}
}
