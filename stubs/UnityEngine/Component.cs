// Stands in for Unity's UnityEngine.Component and Behaviour (engine stand-in).
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// The internal hooks, ResetClone, awake and IsEnabled belong to the host, not to Unity's API.
	/// </summary>
	public class Component : Object {
		internal GameObject go;
		internal bool awake;

		public GameObject gameObject => go;
		public Transform transform => go.tr;

		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(List<T> results) => go.GetComponentsInChildren(results);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		// Life-cycle hooks of the engine, for the built-in components that act on them.
		internal virtual void OnEngineAwake() { }
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
		internal virtual void OnEngineDestroy() { }

		internal virtual void ResetClone(GameObject owner) {
			id = NewId();
			go = owner;
			awake = false;
			destroyed = false;
		}

		internal bool IsEnabled => !(this is Behaviour b) || b.enabled;
	}

	public class Behaviour : Component {
		bool enabledField = true;

		public bool enabled {
			get { return enabledField; }
			set {
				if (enabledField == value) return;
				enabledField = value;
				if (awake && !destroyed && go.activeInHierarchy) {
					if (value) OnEngineEnable(); else OnEngineDisable();
				}
			}
		}

		public bool isActiveAndEnabled => enabledField && !destroyed && go.activeInHierarchy;
	}
}
