/*
 * Loops an animation curve over the x positions of this object's child arrows, mirroring those
 * pivoted on the left, and hides and disables the group while the screen is taller than wide.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArrowManager : MonoBehaviour
{
	public AnimationCurve curve;

	private RectTransform[] children;
	private float t;
	private float duration;

	private int lastHeight;
	private int lastWidth;

	private void Start()
	{
		List<RectTransform> list = new List<RectTransform>();
		GetComponentsInChildren(list);
		// GetComponentsInChildren lists this object's own RectTransform first, so removing index 0
		// leaves only the children.
		list.RemoveAt(0);
		children = list.ToArray();

		duration = curve.keys[curve.keys.Length - 1].time;
	}

	private void Update()
	{
		if (Screen.height != lastHeight || Screen.width != lastWidth)
		{
			lastHeight = Screen.height;
			lastWidth = Screen.width;

			CanvasGroup group = GetComponent<CanvasGroup>();
			if (Screen.height > Screen.width)
			{
				// Portrait
				group.alpha = 0;
				group.interactable = false;
			}
			else
			{
				group.alpha = 1;
				group.interactable = true;
			}
		}

		t += Time.deltaTime;
		if (t > duration)
			t = 0;

		for (int i = 0; i < children.Length; i++)
		{
			float negative;
			// A pivot x below 0.5 negates the curve value, so at a curve value of 12 left-pivoted
			// arrows sit at -12 and the rest at +12.
			if (children[i].pivot.x < .5)
				negative = -1f;
			else
				negative = 1f;

			Vector2 v = children[i].anchoredPosition;
			v.x = negative * curve.Evaluate(t);
			children[i].anchoredPosition = v;
		}
	}
}
