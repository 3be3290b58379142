/*
 * Drives an exposed AudioMixer parameter as a 0..1 volume. SetVolume jumps there at once. Setting
 * targetVolume and running Fade as a coroutine moves the volume toward it at a constant rate in
 * unscaled time, then raises AfterFading.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class AudioFader {
	readonly AudioMixer mixer;
	readonly string parameter;
	float _volume = 1;
	public float targetVolume = 1;
	public event Action AfterFading;

	public AudioFader(AudioMixer mixer, string parameter) {
		this.mixer = mixer;
		this.parameter = parameter;
	}

	// 0..1, written to the mixer's exposed parameter in decibels (0 -> -80 dB, 1 -> 0 dB).
	public float volume {
		get { return _volume; }
		set {
			_volume = value;
			mixer.SetFloat(parameter, Mathf.Log10(Mathf.Max(value, 0.0001f)) * 20);
		}
	}

	public void SetVolume(float v) {
		targetVolume = v;
		volume = v;
	}

	public IEnumerator Fade(float duration) {
		// The speed is fixed at the start so the whole gap takes duration seconds: e.g. 1 to 0.25
		// in 0.5 s is 1.5 per second. A zero duration reaches the target in one step.
		float speed = Mathf.Abs(targetVolume - volume) / duration;
		while (volume != targetVolume) {
			volume = Mathf.MoveTowards(volume, targetVolume, speed * Time.unscaledDeltaTime);
			yield return null;
		}
		if (AfterFading != null) AfterFading();
	}
}
