/*
 * Declares four phases of a shake, from fading in through to inactive.
 */
namespace EZCameraShake
{
	public enum ShakeState
	{
		FadingIn,
		FadingOut,
		Sustained,
		Inactive
	}
}
