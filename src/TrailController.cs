/*
 * Shows a trail while the watched object moves down. Each UpdateFalling call compares the current
 * height with the last one and raises visibility by the drop. Any call without a drop starts a
 * coroutine on the level that fades the trail out and deactivates the objects at zero. Visibility
 * picks a colour from the player's gradient for every material.
 */
using UnityEngine;
using System.Collections;

public class TrailController : MonoBehaviour {

	public GameObject[] objects;
	[HideInInspector]
	public LevelController level;
	[HideInInspector]
	public Movable movable;

	Material[] materials;

	Gradient trailGradient;

	float trailVisibility;

	Transform pos;

	float lastY;

	bool fading;

	bool destroyed = false;
	
	// Use this for initialization
	void Start () {
		trailGradient = level.player.trailGradient;
		materials = new Material[objects.Length];

		for (int i = 0; i < objects.Length; i++) {
			materials[i] = objects[i].GetComponent<MeshRenderer>().material;
		}

		pos = movable.gameObject.transform;
		if (pos == null) {
			Debug.LogError("gameObject.transform is null");
		}

		StopFalling();
	}

	public void UpdateFalling() {
		float currentY = pos.position.y;
		float amount = lastY - currentY;
		lastY = currentY;

		if (amount > 0f) {
			// falling
			if (trailVisibility == 0) {
				SetAllObjectActive(true);
			}
			fading = false;
			// Visibility grows by the drop divided by 12, capped at 1; e.g. a 3-unit drop from 0.9
			// gives 1.15, which is clamped to 1.
			trailVisibility = Mathf.Min(1f, trailVisibility + amount / 12f);
			SetMaterialColor();
		}
		else {
			StopFalling();
		}
	}

	void SetMaterialColor() {
		Color color = trailGradient.Evaluate(trailVisibility);
		for (int i = 0; i < materials.Length; i++) {
			materials[i].SetColor("_TintColor", color);
		}
	}

	public void StopFalling() {
		lastY = pos.position.y;
		level.StartCoroutine(Fading());
	}

	IEnumerator Fading() {
		if (fading) {
			yield break;
		}

		fading = true;
		// The loop ends early if UpdateFalling cleared fading. Visibility drops by 4 per second of
		// scaled time, so full visibility fades in 0.25 s.
		while (trailVisibility > 0 && fading) {

			trailVisibility = Mathf.Max(0f, trailVisibility - Time.deltaTime * 4f);
			SetMaterialColor();
			yield return null;
		}

		fading = false;
		
		if (trailVisibility == 0) {
			SetAllObjectActive(false);
		}
	}

	void SetAllObjectActive(bool active) {
		if (destroyed) {
			return;
		}

		for (int i = 0; i < objects.Length; i++) {
			objects[i].SetActive(active);
		}
	}

	void OnDestroy() {
		destroyed = true;
	}

	public void ResetTrail() {
		trailVisibility = 0;
	}
}
