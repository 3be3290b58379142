// Stands in for Unity Standard Assets' UnityStandardAssets.ImageEffects.ScreenOverlay (engine stand-in): no drawing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
	public class ScreenOverlay : MonoBehaviour {
		public float intensity = 1.0f;
	}
}
