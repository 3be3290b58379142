// Stands in for Unity's player loop (engine stand-in), the host's side: scenes, frames, waking, destroying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	/// <summary>
	/// One Step is a cut-down frame of Unity's loop: pending Starts, Update, coroutines, animators,
	/// particles, LateUpdate, then the destroys that are due and any scene load deferred from
	/// within the frame. There is no FixedUpdate, physics or rendering, and the frame time is
	/// whatever the caller passes.
	/// </summary>
	public static class EngineHost {
		sealed class SceneEntry {
			public string name;
			public int buildIndex;
			public Action builder;
		}

		static readonly List<SceneEntry> scenes = new List<SceneEntry>();
		static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static SceneEntry pendingLoad;
		static bool inFrame;
		internal static bool building;
		internal static Scene activeScene = new Scene("", -1);
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Animator> animators = new List<Animator>();
		internal static readonly List<ParticleSystem> particles = new List<ParticleSystem>();

		public static void RegisterScene(string name, int buildIndex, Action builder) {
			scenes.RemoveAll(s => s.name == name || s.buildIndex == buildIndex);
			scenes.Add(new SceneEntry { name = name, buildIndex = buildIndex, builder = builder });
		}

		public static IEnumerable<GameObject> RootObjects =>
			objects.Where(go => !go.destroyed && go.transform.parentTransform is null && !go.prefab).ToList();

		public static void MarkPrefab(GameObject go) {
			go.prefab = true;
			foreach (var c in go.GetComponentsInChildren<Component>(true)) c.awake = false;
			Compact();
		}

		public static void Step(float deltaTime) {
			Time.Advance(deltaTime);
			inFrame = true;
			try {
				RunStarts();
				foreach (var b in behaviours.ToArray())
					if (b.started && b.isActiveAndEnabled) Messages.Send(b, "Update");
				foreach (var c in coroutines.ToArray()) {
					if (!c.done && (c.owner.destroyed || !c.owner.go.activeInHierarchy)) c.done = true;
					if (!c.done && c.Ready) c.Run();
				}
				foreach (var a in animators.ToArray())
					if (a.isActiveAndEnabled && a.awake) a.Advance();
				foreach (var p in particles.ToArray())
					if (!p.destroyed && p.awake && p.go.activeInHierarchy) p.Advance();
				foreach (var b in behaviours.ToArray())
					if (b.started && b.isActiveAndEnabled) Messages.Send(b, "LateUpdate");
				RunDestroys();
				if (pendingLoad != null) {
					var scene = pendingLoad;
					pendingLoad = null;
					Load(scene);
				}
				Compact();
			} finally {
				inFrame = false;
			}
			Input.EndFrame();
		}

		public static void Reset() {
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parentTransform is null) DestroyNow(go);
			foreach (var c in coroutines) c.done = true;
			objects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			animators.Clear();
			particles.Clear();
			destroys.Clear();
			pendingLoad = null;
			inFrame = building = false;
			activeScene = new Scene("", -1);
			Time.Reset();
			Random.Reseed();
			Input.Clear();
		}

		internal static void LoadScene(string name, int buildIndex) {
			var scene = scenes.FirstOrDefault(s => name != null ? s.name == name : s.buildIndex == buildIndex);
			if (scene == null) {
				Console.Error.WriteLine("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			// Unity's SceneManager.LoadScene always waits for the next frame. A call here during a
			// Step loads at the end of that Step, after LateUpdate and the destroys, and a call
			// outside a Step loads at once.
			if (inFrame) pendingLoad = scene;
			else Load(scene);
		}

		// Destroys the scene's objects (not the kept ones nor the prefabs), builds the new one and wakes it.
		static void Load(SceneEntry scene) {
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parentTransform is null && !go.kept && !go.prefab) DestroyNow(go);
			Compact();
			activeScene = new Scene(scene.name, scene.buildIndex);
			building = true;
			try {
				scene.builder();
			} catch (Exception e) {
				Messages.Log(e);
			} finally {
				building = false;
			}
			var asleep = new List<Component>();
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy && !go.IsAsset)
					foreach (var c in go.components) if (!c.awake) asleep.Add(c);
			foreach (var c in asleep.OrderBy(c => c.id))
				if (!c.awake && !c.destroyed && c.go.activeInHierarchy) Wake(c);
		}

		static void RunStarts() {
			for (int i = 0; i < pendingStart.Count; i++) {
				var b = pendingStart[i];
				if (b.destroyed) {
					pendingStart.RemoveAt(i--);
					continue;
				}
				if (!b.isActiveAndEnabled) continue;
				pendingStart.RemoveAt(i--);
				b.started = true;
				if (Messages.Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
			}
		}

		internal static void Wake(Component c) {
			c.awake = true;
			c.OnEngineAwake();
			if (c.IsEnabled && !c.destroyed && c.go.activeInHierarchy) c.OnEngineEnable();
		}

		// go became active (or inactive) in the hierarchy: wakes or enables (disables) what it holds, as Unity does.
		internal static void ActiveChanged(GameObject go, bool active) {
			if (go.IsAsset) return;
			foreach (var c in go.components.ToArray()) {
				if (c.destroyed || go.activeInHierarchy != active) continue;
				if (active) {
					if (!c.awake) {
						if (!building) Wake(c);
					} else if (c.IsEnabled) c.OnEngineEnable();
				} else Disable(c);
			}
			foreach (var child in go.transform.children.ToArray())
				if (child.go.activeSelf) ActiveChanged(child.go, active);
		}

		static void Disable(Component c) {
			if (!c.awake) return;
			if (c.IsEnabled) c.OnEngineDisable();
			if (c is MonoBehaviour b) b.StopAllCoroutines();
		}

		internal static IEnumerable<Component> LiveComponents() {
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy && !go.IsAsset)
					foreach (var c in go.components.ToArray()) yield return c;
		}

		internal static void QueueDestroy(Object obj, float delay) {
			destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + delay));
		}

		static void RunDestroys() {
			for (int i = 0; i < destroys.Count; i++) {
				if (destroys[i].Value > Time.timeAsDouble + 1e-5) continue;
				var obj = destroys[i].Key;
				destroys.RemoveAt(i--);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				var all = go.GetComponentsInChildren<Transform>(true);
				foreach (var t in all)
					if (t.go.activeInHierarchy)
						foreach (var c in t.go.components.ToArray()) Disable(c);
				foreach (var t in all)
					foreach (var c in t.go.components.ToArray()) if (c.awake) c.OnEngineDestroy();
				go.transform.Attach(null);
				foreach (var t in all) {
					t.go.destroyed = true;
					foreach (var c in t.go.components) c.destroyed = true;
				}
			} else if (obj is Transform) {
				Console.Error.WriteLine("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (obj is Component c) {
				if (c.go.activeInHierarchy) Disable(c);
				if (c.awake) c.OnEngineDestroy();
				c.go.components.Remove(c);
				c.destroyed = true;
			} else obj.destroyed = true;
		}

		// Drops destroyed objects and stopped coroutines from the lists.
		static void Compact() {
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed || !b.awake);
			pendingStart.RemoveAll(b => b.destroyed || !b.awake);
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
			animators.RemoveAll(a => a.destroyed || !a.awake);
			particles.RemoveAll(p => p.destroyed || !p.awake);
			destroys.RemoveAll(d => d.Key.destroyed);
		}
	}
}
