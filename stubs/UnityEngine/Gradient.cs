// Stands in for Unity's UnityEngine.Gradient and its keys (engine stand-in): linear between keys.
using System;

namespace UnityEngine {
	/// <summary>
	/// Evaluate always blends linearly, as Unity's Blend mode does; Unity's mode property, and with
	/// it Fixed stepping, is absent.
	/// </summary>
	public struct GradientColorKey {
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey {
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public class Gradient {
		GradientColorKey[] colors = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
		GradientAlphaKey[] alphas = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

		public GradientColorKey[] colorKeys {
			get { return (GradientColorKey[])colors.Clone(); }
			set { colors = (GradientColorKey[])value.Clone(); Array.Sort(colors, (p, q) => p.time.CompareTo(q.time)); }
		}

		public GradientAlphaKey[] alphaKeys {
			get { return (GradientAlphaKey[])alphas.Clone(); }
			set { alphas = (GradientAlphaKey[])value.Clone(); Array.Sort(alphas, (p, q) => p.time.CompareTo(q.time)); }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time) {
			Color c = Color.white;
			float a = 1f;
			for (int i = 0; i < colors.Length; i++) {
				if (i == 0 || time >= colors[i].time) c = colors[i].color;
				if (time >= colors[i].time && i + 1 < colors.Length && time < colors[i + 1].time) {
					c = Color.Lerp(colors[i].color, colors[i + 1].color, (time - colors[i].time) / (colors[i + 1].time - colors[i].time));
					break;
				}
			}
			for (int i = 0; i < alphas.Length; i++) {
				if (i == 0 || time >= alphas[i].time) a = alphas[i].alpha;
				if (time >= alphas[i].time && i + 1 < alphas.Length && time < alphas[i + 1].time) {
					a = Mathf.Lerp(alphas[i].alpha, alphas[i + 1].alpha, (time - alphas[i].time) / (alphas[i + 1].time - alphas[i].time));
					break;
				}
			}
			c.a = a;
			return c;
		}
	}
}
