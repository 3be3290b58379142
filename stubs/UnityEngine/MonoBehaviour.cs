// Stands in for Unity's UnityEngine.MonoBehaviour (engine stand-in): messages found by name, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Unlike Unity's MonoBehaviour, there is no StopCoroutine, Invoke or StartCoroutine by method
	/// name; only StartCoroutine with an IEnumerator and StopAllCoroutines are present.
	/// </summary>
	public class MonoBehaviour : Behaviour {
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!go.activeInHierarchy) {
				Console.Error.WriteLine("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			EngineHost.coroutines.Add(c);
			c.Run();
			return c;
		}

		public void StopAllCoroutines() {
			foreach (var c in EngineHost.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
		}

		internal override void OnEngineAwake() {
			EngineHost.behaviours.Add(this);
			Messages.Send(this, "Awake");
			EngineHost.pendingStart.Add(this);
		}

		internal override void OnEngineEnable() => Messages.Send(this, "OnEnable");

		internal override void OnEngineDisable() => Messages.Send(this, "OnDisable");

		internal override void OnEngineDestroy() => Messages.Send(this, "OnDestroy");

		internal override void ResetClone(GameObject owner) {
			base.ResetClone(owner);
			started = false;
		}
	}

	// Unity's messages: methods found by name, private or public, in base classes too; cached per type.
	internal static class Messages {
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type type, string name) {
			if (!cache.TryGetValue(type, out var methods)) cache[type] = methods = new Dictionary<string, MethodInfo>();
			if (methods.TryGetValue(name, out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[name] = m;
		}

		internal static object Send(object target, string name) {
			var m = Find(target.GetType(), name);
			return m == null ? null : Call(target, m);
		}

		internal static object Call(object target, MethodInfo m) {
			try {
				return m.Invoke(target, null);
			} catch (TargetInvocationException e) {
				Log(e.InnerException);
				return null;
			}
		}

		internal static void Log(Exception e) => Console.Error.WriteLine(e);
	}
}
