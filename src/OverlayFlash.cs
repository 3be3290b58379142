/*
 * Play turns on the overlay and this component; Update then sets the intensity from the curve each
 * frame and disables both once the time passes the curve's last key.
 */
using UnityEngine;

public class OverlayFlash : MonoBehaviour {

	public AnimationCurve curve;

	public UnityStandardAssets.ImageEffects.ScreenOverlay screenOverlay;

	float duration;
	float time;

	void Start() {
		duration = curve.keys[curve.keys.Length - 1].time;
	}

	public void Play() {
		if (this.enabled) {
			return;
		}
		screenOverlay.enabled = true;
		this.enabled = true;
		time = 0;
	}

	void Update () {
		time += Time.deltaTime;
		if (time > duration) {
			screenOverlay.enabled = false;
			this.enabled = false;
			return;
		}

		screenOverlay.intensity = curve.Evaluate(time);
	}

}
