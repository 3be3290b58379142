// Stands in for Unity's UnityEngine.Transform and RectTransform (engine stand-in): world values follow the parents.
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition {
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation {
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale {
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 position {
			get { return parentTransform is null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform is null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform is null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 localEulerAngles {
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale => parentTransform is null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

		internal Vector3 TransformPoint(Vector3 p) {
			var v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform is null ? v : parentTransform.TransformPoint(v);
		}

		internal Vector3 InverseTransformPoint(Vector3 p) {
			var v = parentTransform is null ? p : parentTransform.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRot) * (v - localPos), localScl);
		}

		static Vector3 Divide(Vector3 v, Vector3 s) =>
			new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

		public Transform parent {
			get { return parentTransform; }
		}

		public void SetParent(Transform parent, bool worldPositionStays) {
			if (parent is object && parent.destroyed) parent = null;
			if (ReferenceEquals(parent, parentTransform)) return;
			bool wasActive = go.activeInHierarchy;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			Attach(parent);
			if (worldPositionStays) {
				position = p;
				rotation = r;
				localScl = parent is null ? s : Divide(s, parent.lossyScale);
			}
			if (wasActive != go.activeInHierarchy) EngineHost.ActiveChanged(go, !wasActive);
		}

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		// Hangs this under parent, keeping the local values.
		internal void Attach(Transform parent) {
			if (parentTransform is object) parentTransform.children.Remove(this);
			parentTransform = parent;
			if (parent is object) parent.children.Add(this);
		}

		// AddComponent<RectTransform>: the new transform takes this one's place, as in Unity.
		internal void ReplaceWith(Transform t) {
			t.go = go;
			t.localPos = localPos;
			t.localRot = localRot;
			t.localScl = localScl;
			t.children = children;
			foreach (var child in children) child.parentTransform = t;
			t.parentTransform = parentTransform;
			if (parentTransform is object) parentTransform.children[parentTransform.children.IndexOf(this)] = t;
			go.components[go.components.IndexOf(this)] = t;
			go.tr = t;
			destroyed = true;
		}

		internal override void ResetClone(GameObject owner) {
			base.ResetClone(owner);
			parentTransform = null;
			children = new List<Transform>();
		}
	}

	public class RectTransform : Transform {
		Vector2 pivotValue = new Vector2(0.5f, 0.5f);

		public Vector2 pivot {
			get { return pivotValue; }
			set { pivotValue = value; }
		}

		/// <summary>
		/// Anchors are ignored here; Unity measures anchoredPosition from the anchor reference
		/// point, so it matches localPosition's x and y only when that point lies at the parent's
		/// pivot.
		/// </summary>
		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}
