// Stands in for Unity's UnityEngine.ParticleSystem (engine stand-in): no particles, only the playing state, which
// lasts the duration the host sets.
using System.Collections.Generic;

namespace UnityEngine {
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public class ParticleSystem : Component {
		public float duration = 5f;
		public bool playOnAwake = true;
		bool playing, paused, emissionEnabled = true;
		float elapsed;

		public bool isPlaying => playing && !paused;

		public bool IsAlive(bool withChildren = true) {
			foreach (var ps in Systems(withChildren)) if (ps.playing) return true;
			return false;
		}

		public void Play(bool withChildren = true) {
			foreach (var ps in Systems(withChildren)) {
				if (ps.paused) ps.paused = false;
				else if (!ps.playing) ps.Restart();
			}
		}

		public void Pause(bool withChildren = true) {
			foreach (var ps in Systems(withChildren)) ps.paused = ps.playing;
		}

		/// <summary>
		/// The stopBehavior argument is ignored and the system stops at once, so IsAlive turns
		/// false right away; in Unity, StopEmitting lets the particles already out live on, and
		/// IsAlive stays true meanwhile.
		/// </summary>
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) {
			foreach (var ps in Systems(withChildren)) ps.playing = ps.paused = false;
		}

		public EmissionModule emission => new EmissionModule(this);

		public struct EmissionModule {
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }

			public bool enabled {
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}
		}

		List<ParticleSystem> Systems(bool withChildren) {
			var list = new List<ParticleSystem> { this };
			if (withChildren)
				foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
					if (ps != this && ps.go.activeInHierarchy) list.Add(ps);
			return list;
		}

		void Restart() {
			playing = true;
			paused = false;
			elapsed = 0;
		}

		internal void Advance() {
			if (!playing || paused) return;
			elapsed += Time.deltaTime;
			if (elapsed >= duration) playing = false;
		}

		internal override void OnEngineAwake() => EngineHost.particles.Add(this);

		internal override void OnEngineEnable() {
			if (playOnAwake) Restart();
		}

		internal override void OnEngineDisable() => playing = paused = false;
	}
}
