// Stands in for Unity's UnityEngine.Object (engine stand-in): Unity's null semantics, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		string objectName = "";

		public string name {
			get { return this is Component c && !(c.go is null) ? c.go.name : objectName; }
			set { if (this is Component c && !(c.go is null)) c.go.name = value; else objectName = value; }
		}

		internal static int NewId() => ++lastId;

		public override int GetHashCode() => id;

		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

		public static Object Instantiate(Object original) => Clone(original, null, false, null, Quaternion.identity);
		public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, Quaternion.identity);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, Quaternion.identity);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t) {
			if (obj) EngineHost.QueueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? (target as Component)?.go;
			if (!(go is null) && go.transform.parentTransform is null) go.kept = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (var o in EngineHost.LiveComponents()) if (o is T t) return t;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			var list = new List<T>();
			foreach (var o in EngineHost.LiveComponents()) if (o is T t) list.Add(t);
			return list.ToArray();
		}

		// Instantiate: copies the hierarchy, remaps references into it to the copies, then wakes the copy.
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static object ShallowCopy(object o) => memberwiseClone.Invoke(o, null);

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion rotation) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? (original as Component)?.go;
			if (source is null) {
				// Objects outside a hierarchy, such as a ScriptableObject, get a shallow field
				// copy here, so any arrays and lists they hold stay shared with the original,
				// whereas Unity copies their serialized fields into new ones.
				var copy = (Object)ShallowCopy(original);
				copy.id = NewId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(new ReferenceComparer());
			var root = CloneTree(source, map);
			foreach (var pair in map)
				if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
			root.name = source.name + "(Clone)";
			Transform t = root.transform, st = source.transform;
			t.Attach(parent ? parent : null);
			if (position.HasValue) {
				t.position = position.Value;
				t.rotation = rotation;
			} else if (!parent || worldStays) {
				t.position = st.position;
				t.rotation = st.rotation;
			}
			if (root.activeInHierarchy) EngineHost.ActiveChanged(root, true);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
			var go = new GameObject(source);
			map[source] = go;
			map[source.transform] = go.transform;
			for (int i = 1; i < source.components.Count; i++) {
				// The copy keeps every field of the source component, including private
				// non-serialized ones, whereas Unity copies only serialized fields and leaves the
				// rest at their initial values.
				var c = (Component)ShallowCopy(source.components[i]);
				c.ResetClone(go);
				go.components.Add(c);
				map[source.components[i]] = c;
			}
			foreach (var child in source.transform.children) {
				var copy = CloneTree(child.go, map);
				copy.transform.Attach(go.transform);
			}
			return go;
		}

		static void Remap(Component c, Dictionary<Object, Object> map) {
			// Only direct Object fields, arrays and List<T> fields get their own copy and have
			// their references remapped; other reference fields, such as instances of serializable
			// classes, stay shared with the source, whereas Unity would give the clone its own.
			foreach (var f in Fields(c.GetType())) {
				var value = f.GetValue(c);
				if (value is Object o) {
					if (map.TryGetValue(o, out var m)) f.SetValue(c, m);
				} else if (value is Array a) {
					var copy = (Array)a.Clone();
					if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var me)) copy.SetValue(me, i);
					f.SetValue(c, copy);
				} else if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
					var copy = (IList)Activator.CreateInstance(value.GetType());
					foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var me) ? me : e);
					f.SetValue(c, copy);
				}
			}
		}

		static FieldInfo[] Fields(Type type) {
			if (fieldCache.TryGetValue(type, out var fields)) return fields;
			var list = new List<FieldInfo>();
			for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsValueType) list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		sealed class ReferenceComparer : IEqualityComparer<Object> {
			public bool Equals(Object a, Object b) => ReferenceEquals(a, b);
			public int GetHashCode(Object o) => o.id;
		}
	}
}
