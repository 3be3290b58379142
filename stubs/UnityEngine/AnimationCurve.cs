// Stands in for Unity's UnityEngine.AnimationCurve and Keyframe (engine stand-in): linear between keys.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Holds only time and value; Unity's Keyframe also carries in and out tangents, which its
	/// curves use.
	/// </summary>
	public struct Keyframe {
		public float time, value;

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve {
		List<Keyframe> list = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys {
			get { return list.ToArray(); }
			set {
				list = new List<Keyframe>(value ?? new Keyframe[0]);
				list.Sort((p, q) => p.time.CompareTo(q.time));
			}
		}

		public float Evaluate(float time) {
			if (list.Count == 0) return 0f;
			if (time <= list[0].time) return list[0].value;
			for (int i = 1; i < list.Count; i++) {
				var a = list[i - 1];
				var b = list[i];
				if (time <= b.time) return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
			}
			return list[list.Count - 1].value;
		}
	}
}
