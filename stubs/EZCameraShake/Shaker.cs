// Stand-in for the EZ Camera Shake plug-in (its code cannot be had): shakes its object, written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
	public class Shaker : MonoBehaviour
	{
		readonly List<ShakeInstance> shakes = new List<ShakeInstance>();
		Vector3 restPosition, restRotation;

		public bool HasShakeInstances
		{
			get { return shakes.Count > 0; }
		}

		void Awake()
		{
			restPosition = transform.localPosition;
			restRotation = transform.localEulerAngles;
		}

		public void Shake(ShakeInstance shake)
		{
			shakes.Add(shake);
		}

		void Update()
		{
			Vector3 position = Vector3.zero, rotation = Vector3.zero;
			foreach (var shake in shakes)
			{
				var offset = shake.UpdateShake(Time.deltaTime);
				position += Vector3.Scale(offset, shake.PositionInfluence);
				rotation += Vector3.Scale(offset, shake.RotationInfluence);
			}
			shakes.RemoveAll(shake => shake.CurrentState == ShakeState.Inactive);
			transform.localPosition = restPosition + position;
			transform.localEulerAngles = restRotation + rotation;
		}

		void OnDestroy()
		{
			transform.localPosition = restPosition;
			transform.localEulerAngles = restRotation;
		}
	}
}
