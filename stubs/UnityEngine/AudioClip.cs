// Stands in for Unity's UnityEngine.AudioClip (engine stand-in): a named asset; no sound is made.
namespace UnityEngine {
	public class AudioClip : Object {
	}
}
