/*
 * Spawns a bugLightning effect under this object and fires it in random bursts forever, deriving
 * volume, light and the public fire flag from how many of its particle systems are playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightingGround : MonoBehaviour
{
	[HideInInspector]
	public LevelController level;
	[HideInInspector]
	public bool fire;

	/// <summary>
	/// Runs as a coroutine, so level must be set before it starts; each burst stays hidden for 2–7
	/// s, then polls every 0.02–0.1 s until no particle system is playing.
	/// </summary>
	IEnumerator Start()
	{
		var obj = Instantiate(level.prefabs.bugLightning, gameObject.transform, false);
		var particles = obj.GetComponentsInChildren<ParticleSystem>();
		var light = obj.GetComponentInChildren<Light>();
		var audio = obj.GetComponent<AudioSource>();
		audio.pitch = 1f + Random.Range(-0.2f, 0.1f);
		if (level.isLimitedLight)
		{
			light.gameObject.SetActive(false);
			light = null;
		}
		while (true)
		{
			audio.Stop();
			obj.SetActive(false);
			yield return new WaitForSeconds(Random.Range(2f, 7f));
			obj.SetActive(true);
			audio.Play();
			fire = true;
			while (true)
			{
				var count = 0;
				for (int i = 0; i < particles.Length; i++)
					if (particles[i].isPlaying)
						count++;
				// fire stays true while two or more systems play; e.g. 3 playing gives volume
				// min(1, 0.9) × 0.5 = 0.45 and light intensity 2/3.
				if (count <= 1)
					fire = false;
				audio.volume = Mathf.Min(1.0f, 0.6f + count * 0.1f) * 0.5f;
				if (!fire)
					audio.Stop();
				if (count == 0)
					break;
				if (light)
				{
					light.intensity = (count - 1) / 3.0f;
					light.range = Random.Range(1f, 4f);
				}
				yield return new WaitForSeconds(Random.Range(0.02f, 0.1f));
			}
		}
	}
}
