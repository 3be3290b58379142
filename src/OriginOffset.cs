/*
 * Moves parentTransform by the negated vector and childTransform by the vector itself; ResetOffset
 * zeroes both.
 */
using UnityEngine;

public class OriginOffset : MonoBehaviour {

	public Transform parentTransform;
	public Transform childTransform;

	public void SetOffset(Vector3 vector) {
		parentTransform.localPosition = -vector;
		childTransform.localPosition = vector;
	}

	public void ResetOffset() {
		SetOffset(Vector3.zero);
	}
}
