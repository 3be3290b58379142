// Stands in for Unity's UnityEngine.GameObject (engine stand-in): components, activation, tags.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool prefab, kept;
		bool active = true;
		string tagName = "Untagged";

		public GameObject(string name) {
			this.name = name;
			tr = new Transform { go = this };
			components.Add(tr);
			EngineHost.objects.Add(this);
		}

		// A copy of source's own state and transform, for Instantiate.
		internal GameObject(GameObject source) {
			name = source.name;
			tagName = source.tagName;
			active = source.active;
			tr = (Transform)ShallowCopy(source.tr);
			tr.ResetClone(this);
			components.Add(tr);
			EngineHost.objects.Add(this);
		}

		public Transform transform => tr;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (tr.parentTransform is null || tr.parentTransform.go.activeInHierarchy);

		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws when the tag isn't defined in
		/// the Tag Manager.
		/// </summary>
		public string tag {
			get { return tagName; }
			set { tagName = value; }
		}

		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) EngineHost.ActiveChanged(this, !was);
		}

		/// <summary>
		/// An undefined tag gives null here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (var go in EngineHost.objects)
				if (!go.destroyed && go.tagName == tag && go.activeInHierarchy && !go.IsAsset) return go;
			return null;
		}

		internal bool IsAsset {
			get {
				for (var t = tr; !(t is null); t = t.parentTransform) if (t.go.prefab) return true;
				return false;
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (type == typeof(RectTransform) && !(tr is RectTransform)) tr.ReplaceWith(new RectTransform());
				return tr;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (activeInHierarchy && !EngineHost.building && !IsAsset) EngineHost.Wake(c);
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() {
			foreach (var c in components) if (c is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (var c in components) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) return default(T);
			var own = GetComponent<T>();
			if (own != null) return own;
			foreach (var child in tr.children) {
				var found = child.go.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) {
			results.Clear();
			Collect(includeInactive, results);
		}

		void Collect<T>(bool includeInactive, List<T> results) {
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in components) if (c is T t) results.Add(t);
			foreach (var child in tr.children) child.go.Collect(includeInactive, results);
		}

		public T GetComponentInParent<T>() {
			for (var t = tr; !(t is null); t = t.parentTransform) {
				var found = t.go.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}
	}
}
