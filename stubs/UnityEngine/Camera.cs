// Stands in for Unity's UnityEngine.Camera (engine stand-in): a fixed projection, Screen's middle at the camera's
// position, PixelsPerUnit screen pixels to a world unit, looking along +z.
namespace UnityEngine {
	public class Camera : Behaviour {
		public const float PixelsPerUnit = 40f;

		public static Camera main {
			get {
				var go = GameObject.FindGameObjectWithTag("MainCamera");
				return go ? go.GetComponent<Camera>() : null;
			}
		}

		/// <summary>
		/// Ignores the camera's rotation and projection settings, unlike Unity.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			var c = transform.position;
			return new Vector3(Screen.width / 2f + (position.x - c.x) * PixelsPerUnit, Screen.height / 2f + (position.y - c.y) * PixelsPerUnit, position.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			var c = transform.position;
			return new Vector3(c.x + (position.x - Screen.width / 2f) / PixelsPerUnit, c.y + (position.y - Screen.height / 2f) / PixelsPerUnit, c.z + position.z);
		}

		public Ray ScreenPointToRay(Vector3 pos) => new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0)), Vector3.forward);
	}
}
