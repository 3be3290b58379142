// Stand-in for the EZ Camera Shake plug-in (its code cannot be had): one shake, written from the game's calls.
using UnityEngine;

namespace EZCameraShake
{
	public class ShakeInstance
	{
		public Vector3 PositionInfluence;
		public Vector3 RotationInfluence;

		readonly float magnitude, roughness, fadeInTime, fadeOutTime;
		float fade, tick;
		bool fadingIn;

		public ShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
		{
			this.magnitude = magnitude;
			this.roughness = roughness;
			this.fadeInTime = fadeInTime;
			this.fadeOutTime = fadeOutTime;
			fadingIn = fadeInTime > 0;
			fade = fadingIn ? 0 : 1;
			tick = Random.Range(-100f, 100f);
		}

		public ShakeState CurrentState
		{
			get { return fadingIn ? ShakeState.FadingIn : fade > 0 ? ShakeState.FadingOut : ShakeState.Inactive; }
		}

		// The fade moves on, then the shake's offset for this frame: each axis in -magnitude..magnitude, times the fade.
		public Vector3 UpdateShake(float deltaTime)
		{
			if (fadingIn)
			{
				fade += deltaTime / fadeInTime;
				if (fade >= 1)
				{
					fade = 1;
					// Fade-out starts as soon as fade-in ends here, while the plug-in holds
					// Sustained until StartFadeOut.
					fadingIn = false;
				}
			}
			else
				fade = fadeOutTime > 0 ? Mathf.Max(0, fade - deltaTime / fadeOutTime) : 0;
			tick += deltaTime * roughness;
			return new Vector3(
				Mathf.PerlinNoise(tick, 0) - 0.5f,
				Mathf.PerlinNoise(0, tick) - 0.5f,
				Mathf.PerlinNoise(tick, tick) - 0.5f) * (2 * magnitude * fade);
		}
	}
}
