// Stands in for Unity's coroutines (engine stand-in): Coroutine, YieldInstruction, WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Only WaitForSeconds, Coroutine and IEnumerator yields are understood; any other value, null
	/// included, resumes on a later frame, as null does in Unity.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		const double Epsilon = 1e-5;
		internal readonly MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		double scaledUntil = -1;
		Coroutine waitFor;
		int frame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready =>
			frame < Time.frameCount &&
			(waitFor is null || waitFor.done) &&
			(scaledUntil < 0 || Time.timeAsDouble + Epsilon >= scaledUntil);

		// Runs to the next yield; a yielded IEnumerator runs nested, to its end, before this one goes on.
		internal void Run() {
			frame = Time.frameCount;
			scaledUntil = -1;
			waitFor = null;
			while (!done) {
				var top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Messages.Log(e);
					done = true;
					return;
				}
				if (done) return;
				if (!more) {
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				var y = top.Current;
				if (y is WaitForSeconds w) scaledUntil = Time.timeAsDouble + w.seconds;
				else if (y is Coroutine c) waitFor = c;
				else if (y is IEnumerator nested) {
					stack.Push(nested);
					continue;
				}
				return;
			}
		}
	}
}
