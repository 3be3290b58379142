/*
 * Fades a UI Image's alpha to 0 (FadeIn) or 1 (FadeOut) over duration seconds of unscaled time, so
 * it still runs while Time.timeScale is 0, then calls done.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadingController : MonoBehaviour
{
	public Image image;
	public float duration = 0.5f;

	public void FadeIn(Action done, bool fromBlack)
	{
		StartCoroutine(Fade(fromBlack ? 1f : image.color.a, 0f, done));
	}

	public void FadeOut(Action done)
	{
		StartCoroutine(Fade(image.color.a, 1f, done));
	}

	IEnumerator Fade(float from, float to, Action done)
	{
		for (float t = 0; t < duration; t += Time.unscaledDeltaTime)
		{
			SetAlpha(Mathf.Lerp(from, to, t / duration));
			yield return null;
		}
		SetAlpha(to);
		if (done != null)
			done();
	}

	void SetAlpha(float alpha)
	{
		var color = image.color;
		color.a = alpha;
		image.color = color;
		// At zero alpha the image is disabled, so a fully clear overlay stops drawing.
		image.enabled = alpha > 0;
	}
}
