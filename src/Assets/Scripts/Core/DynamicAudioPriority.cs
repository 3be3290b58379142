using UnityEngine;

public class DynamicAudioPriority : MonoBehaviour
{
	public float maxDistance = 12f;
	public int nearPriority = 64;
	public int farPriority = 256;

	AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}

	// Nearer to Murphy: more important, a lower priority number.
	public void SetDistance(float distance)
	{
		audioSource.priority = Mathf.RoundToInt(Mathf.Lerp(nearPriority, farPriority, distance / maxDistance));
	}
}
