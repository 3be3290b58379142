// Stands in for Unity's UnityEngine.ScriptableObject (engine stand-in).
namespace UnityEngine {
	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject => (T)System.Activator.CreateInstance(typeof(T), true);
	}
}
