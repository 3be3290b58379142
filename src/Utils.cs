/*
 * Static helpers for rotation, shaking, vector math and audio. Shake adds a Shaker when one is
 * absent, enables it, and starts a coroutine on it that disables it once its shake instances run
 * out. FadeVolume and PlayAfterCurrent are coroutines, so the caller must start them.
 */
using System;
using System.Collections;
using UnityEngine;
using EZCameraShake;

public static class Utils {
	/// <summary>
	/// Slerp takes the shortest arc, so a full turn is split into two halves: 0 to 180·direction,
	/// then -180·direction back to identity. For example, t=0.75 is halfway through the second
	/// half.
	/// </summary>
	public static Quaternion Slerp360(int direction, float t) {
		if(t < 0.5f) {
			return Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(0, 0, 180 * direction), t * 2);
		} else {
			return Quaternion.Slerp(Quaternion.Euler(0, 0, 180 * -direction), Quaternion.identity, (t - 0.5f) * 2);
		}
	}
	/// <summary>
	/// Uses the same split, with x, y and z scaling the half-turn angle per axis.
	/// </summary>
	public static Quaternion Slerp360(int direction, float t, float x, float y, float z) {
		if(t < 0.5f) {
			var angle = 180 * direction;
			return Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(angle * x, angle * y, angle * z), t * 2);
		} else {
			var angle = 180 * -direction;
			return Quaternion.Slerp(Quaternion.Euler(angle * x, angle * y, angle * z), Quaternion.identity, (t - 0.5f) * 2);
		}
	}

	public static GameObject GetChild(this GameObject gameObject) {
		return gameObject.transform.GetChild(0).gameObject;
	}

	public static void Shake(GameObject gameObject, ShakeInstance preset) {
		var shaker = gameObject.GetComponent<Shaker>();
		if(shaker == null) {
			shaker = gameObject.AddComponent<Shaker>();
		}
		shaker.enabled = true;
		shaker.Shake(preset);
		// The coroutine runs on the Shaker itself, so RemoveShaker's Destroy also ends it.
		shaker.StartCoroutine(ShakeCleanup(shaker));
	}

	public static void RemoveShaker(GameObject gameObject) {
		var shaker = gameObject.GetComponent<Shaker>();
		if(shaker) {
			UnityEngine.Object.Destroy(shaker);
		}
	}

	private static IEnumerator ShakeCleanup(Shaker shaker) {
		// Polls once each second, so disabling can lag the last shake by up to a second.
		while(shaker.HasShakeInstances) {
			yield return new WaitForSeconds(1);
		}
		shaker.enabled = false;
	}

	public static Vector3 SmoothDampEuler(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime) {
		Vector3 result;
		result.x = Mathf.SmoothDampAngle(current.x, target.x, ref velocity.x, smoothTime);
		result.y = Mathf.SmoothDampAngle(current.y, target.y, ref velocity.y, smoothTime);
		result.z = Mathf.SmoothDampAngle(current.z, target.z, ref velocity.z, smoothTime);
		return result;
	}

	public static Vector3 MultiplyVectors(Vector3 v, Vector3 w) {
		v.x *= w.x;
		v.y *= w.y;
		v.z *= w.z;
		return v;
	}

	public static AudioClip GetRandom(this AudioClip[] array) {
		// Integer Range excludes the maximum, which gives indices 0 to Length-1; an empty array
		// throws.
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

	public static void PlayOneShot(this AudioSource audio, float volume, params AudioClip[] clips) {
		audio.PlayOneShot(clips.GetRandom(), volume);
	}

	public static void PlayOneShot(this AudioSource audio, params AudioClip[] clips) {
		audio.PlayOneShot(1, clips.GetRandom());
	}

	public static IEnumerator FadeVolume(this AudioSource audio, float targetLevel, float duration) {
		yield return null;
		float t = 0;
		// With a duration of 2, t grows by half of deltaTime each frame.
		float scale = 1 / duration;
		var startLevel = audio.volume;
		while(t < 1) {
			audio.volume = Mathf.Lerp(startLevel, targetLevel, t);
			yield return null;
			t += Time.deltaTime * scale;
		}
		// Snaps to the exact target, since the loop can end short of it.
		audio.volume = targetLevel;
		if(targetLevel <= 0) {
			audio.Stop();
		}
	}

	public static IEnumerator PlayAfterCurrent(this AudioSource audio, AudioClip nextClip, bool loop = true) {
		yield return null;
		while(audio.isPlaying) {
			yield return null;
		}
		audio.loop = loop;
		audio.clip = nextClip;
		audio.Play();
	}
}
