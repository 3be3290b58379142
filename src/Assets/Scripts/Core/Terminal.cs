/*
 * A terminal cell that works once. Interact marks it used and explodes every FloppyLaunchable on
 * the grid. It also pulses the cell object's scale along the player's curve while the player's
 * code scrolling runs eight times faster. Init must run first, because it records the resting
 * scale the pulse returns to.
 */
using System.Collections;
using UnityEngine;

public class Terminal : Cell
{
	const float codeSpeedUp = 8f;

	bool used;
	Vector3 scale;

	public void Init()
	{
		used = false;
		scale = gameObject.transform.localScale;
	}

	public bool CanApplyMove()
	{
		return !used;
	}

	public void Interact()
	{
		if (used)
			return;
		used = true;
		level.StartCoroutine(Animate());
		for (int i = 0; i < level.width; i++)
			for (int j = 0; j < level.height; j++)
				if (level[i, j].movable is FloppyLaunchable)
					level.Explode(level[i, j]);
	}

	IEnumerator Animate()
	{
		var player = level.player;
		var curve = player.terminalScaleCurve;
		var code = player.terminalCodeScrolling;
		var speed = code.speed;
		var transform = gameObject.transform;
		var duration = curve.keys[curve.keys.Length - 1].time;
		code.speed = speed * codeSpeedUp;
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			transform.localScale = scale * curve.Evaluate(t);
			yield return null;
		}
		transform.localScale = scale;
		code.speed = speed;
	}
}
