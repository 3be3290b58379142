// Stands in for Unity's coroutines (engine stand-in): Coroutine, YieldInstruction, WaitForSeconds, WaitForSecondsRealtime.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : YieldInstruction {
		internal readonly float seconds;
		public WaitForSecondsRealtime(float time) { seconds = time; }
	}

	public sealed class Coroutine : YieldInstruction {
		const double Epsilon = 1e-5;
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		double scaledUntil = -1, realUntil = -1;
		Coroutine waitFor;
		int frame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal bool Ready =>
			frame < Time.frameCount &&
			(waitFor is null || waitFor.done) &&
			(scaledUntil < 0 || Time.timeAsDouble + Epsilon >= scaledUntil) &&
			(realUntil < 0 || Time.unscaledTimeAsDouble + Epsilon >= realUntil);

		// Runs to the next yield; a yielded IEnumerator runs nested, to its end, before this one goes on.
		internal void Run() {
			frame = Time.frameCount;
			scaledUntil = realUntil = -1;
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
				else if (y is WaitForSecondsRealtime r) realUntil = Time.unscaledTimeAsDouble + r.seconds;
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
