// Stands in for Unity's UnityEngine.Animator (engine stand-in): states declared by the host, with a length and the
// functions their clip calls at its end (Unity's animation events); no curves are animated.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class Animator : Behaviour {
		sealed class State {
			public float length;
			public string[] endFunctions;
		}

		static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
		Dictionary<string, State> states = new Dictionary<string, State>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		HashSet<string> triggers = new HashSet<string>();
		float stateTime;
		bool ended;

		public string defaultState;
		public AnimatorUpdateMode updateMode;
		public float speed = 1f;
		public string currentState { get; private set; }

		public void DeclareState(string name, float length, params string[] endFunctions) {
			states[name] = new State { length = length, endFunctions = endFunctions };
		}

		public static int StringToHash(string name) {
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			hashNames[(int)h] = name;
			return (int)h;
		}

		/// <summary>
		/// The layer argument is ignored, and a name that was never declared still becomes current
		/// with time 0, whereas Unity warns that such a state can't be found.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateName, normalizedTime);
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(NameOf(stateNameHash), normalizedTime);

		/// <summary>
		/// A trigger is only stored here and starts no transition, whereas in Unity it drives the
		/// controller's transitions and is then consumed.
		/// </summary>
		public void SetTrigger(string name) => triggers.Add(name);
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

		public void Rebind() {
			currentState = defaultState;
			stateTime = 0;
			ended = false;
		}

		static string NameOf(int hash) => hashNames.TryGetValue(hash, out var n) ? n : hash.ToString();

		// Without a normalized time, the state playing on goes on; one that has ended starts again.
		void Enter(string name, float normalizedTime) {
			if (float.IsNegativeInfinity(normalizedTime)) {
				if (name == currentState && !ended) return;
				normalizedTime = 0;
			}
			currentState = name;
			stateTime = states.TryGetValue(name, out var s) ? normalizedTime * s.length : 0;
			ended = normalizedTime >= 1f;
		}

		internal void Advance() {
			stateTime += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			if (ended || currentState == null || !states.TryGetValue(currentState, out var s) || stateTime < s.length) return;
			ended = true;
			var receivers = go.GetComponents<MonoBehaviour>();
			foreach (var f in s.endFunctions) {
				bool received = false;
				foreach (var b in receivers) {
					var m = Messages.Find(b.GetType(), f);
					if (m == null) continue;
					received = true;
					Messages.Call(b, m);
				}
				if (!received) Console.Error.WriteLine("AnimationEvent '" + f + "' on animation '" + currentState + "' has no receiver! Are you missing a component?");
			}
		}

		internal override void OnEngineAwake() => EngineHost.animators.Add(this);

		internal override void OnEngineEnable() {
			if (defaultState != null) Rebind();
		}

		internal override void ResetClone(GameObject owner) {
			base.ResetClone(owner);
			states = new Dictionary<string, State>(states);
			bools = new Dictionary<string, bool>(bools);
			triggers = new HashSet<string>(triggers);
		}
	}
}
