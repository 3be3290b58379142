/*
 * Pulses an LED's light and material emission along a curve, with a random pause between pulses,
 * and starts a pulse only while the LED's renderer is visible. All LEDs share the level's
 * activeLedLights count. In limited-light levels an LED skips its pulse while any other LED is
 * lit. Each LED adds itself to the count while lit, and removes itself when the pulse ends or the
 * LED is disabled.
 */
using UnityEngine;
using System.Collections;

public class LedLightAnimation : MonoBehaviour {
	public AnimationCurve curve;
	public Gradient emissionGradient;
	public float scale = 1f;
	[HideInInspector] public LevelController level;
	[HideInInspector] public Renderer render;

	private Light lt;
	private bool lit;

	void Awake() {
		lt = GetComponentInChildren<Light>();
		render = GetComponentInChildren<Renderer>();
	}

	IEnumerator Start () {
		lt.gameObject.SetActive(false);
		MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
		Material mat = meshRenderer.materials[0];

		float interval = Random.Range(1.75f, 2.25f);
		// The pulse length is the time of the curve's last key, run at a random speed. For
		// example, a 1 s curve with timeScale 0.5 lasts 2 s.
		float curveDuration = curve.keys[curve.keys.Length - 1].time;
		float timeScale = Random.Range(0.3f, 1f);
		// The integer overload returns 0 or 1, so the first pulse is delayed by either 0 or 1
		// second.
		yield return new WaitForSeconds(Random.Range(0, 2));
		int propID = Shader.PropertyToID("_EmissionColor");

		while (true) {
			bool isVisible = render.isVisible;
			if (level.isLimitedLight && isVisible && level.activeLedLights > 0) isVisible = false;
			if (isVisible) {
				level.activeLedLights++;
				lit = true;
				lt.gameObject.SetActive(true);
				float time = 0;
				while (time < curveDuration) {
					var val = curve.Evaluate(time);
					lt.intensity = val * scale;
					var emission = emissionGradient.Evaluate(val);
					mat.SetColor(propID, emission);
					yield return null;
					time += Time.deltaTime * timeScale;
				}
				lt.gameObject.SetActive(false);
				level.activeLedLights--;
				lit = false;
			}
			yield return new WaitForSeconds(interval);
		}
	}

	void OnDisable() {
		if (lit) {
			lit = false;
			level.activeLedLights--;
		}
	}
}
