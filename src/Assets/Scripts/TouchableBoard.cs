/*
 * Declares the touch callback interface and a board piece that tilts towards the touch: drags set
 * a target rotation and Update eases the local rotation towards it. Its glow pulses along
 * glowCurve and fades as the tilt grows. Each piece registers with the TouchableController above
 * it at Start and unregisters on destroy.
 */
using UnityEngine;

public interface ITouchable
{
	void TouchStart(Vector2 pos);
	void TouchEnd(Vector2 pos, Vector2 delta);
	void TouchDrag(Vector2 pos, Vector2 delta);
}

public class TouchableBoard : MonoBehaviour, ITouchable
{
	public float sensitivity;

	[Space]
	public GlowMesh glow;
	public AnimationCurve glowCurve;

	public TouchableBoardType type;

	Transform tr;

	Vector3 targetRotation;
	float smooth;
	bool reseting;

	float glowDuration;
	float glowTime;

	public Transform fixedTransform;

	// Use this for initialization
	void Start()
	{
		tr = transform;

		// The curve's last key time is its length; glowTime loops back to 0 past it.
		glowDuration = glowCurve.keys[glowCurve.keys.Length - 1].time;

		GetComponentInParent<TouchableController>().Register(this);

		RandomizeRotation();
	}

	void OnDestroy()
	{
		var tc = GetComponentInParent<TouchableController>();
		if (tc)
		{
			tc.Unregister(this);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (reseting)
		{
			// After release the target decays towards zero while smooth drops to 1, so the piece
			// returns more slowly than it follows a drag.
			targetRotation = Vector3.Lerp(targetRotation, Vector3.zero, Time.deltaTime * 1);
		}

		tr.localRotation = Quaternion.Lerp(tr.localRotation, Quaternion.Euler(targetRotation), Time.deltaTime * smooth);

		Vector3 angle = tr.localEulerAngles;

		// Tilt is the larger of the x and y angles folded to 0..180 and capped at 90; a 30° tilt
		// keeps about 0.67 of the curve's value.
		float max = Mathf.Max(
			Mathf.Abs(angle.x > 180 ? 360 - angle.x : angle.x), 
			Mathf.Abs(angle.y > 180 ? 360 - angle.y : angle.y));
		max = Mathf.Min(90, max);

		glowTime += Time.deltaTime;

		if (glowTime > glowDuration)
		{
			glowTime = 0;
		}

		glow.alpha = (1 - max / 90) * glowCurve.Evaluate(glowTime);
	}

	void LateUpdate()
	{
		glow.UpdateVertices();
	}

	public void TouchStart(Vector2 pos)
	{
		smooth = 2;
		reseting = false;
	}

	public void TouchEnd(Vector2 pos, Vector2 delta)
	{
		smooth = 1;
		reseting = true;
	}

	public void TouchDrag(Vector2 pos, Vector2 delta)
	{
		targetRotation.x = delta.y * sensitivity;
		// delta.y sets the pitch, and the horizontal offset from 0.5 sets the yaw, both scaled by
		// sensitivity.
		targetRotation.y = (0.5f - pos.x) * sensitivity;
	}

	public void RandomizeRotation()
	{
		var amt = 10f;

		// Random tilt of up to ±10° on x and y and ±3.33° on z, applied to fixedTransform rather
		// than the rotated transform.
		fixedTransform.localEulerAngles = new Vector3(Random.Range(-amt, amt), Random.Range(-amt, amt), Random.Range(-amt / 3f, amt / 3f));
	}
}
