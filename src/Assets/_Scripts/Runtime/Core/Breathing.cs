/*
 * Scales its object by a sine wave around the scale it had at Awake while active, by default ±3%
 * over 3 seconds; turning it off restores that scale.
 */
using UnityEngine;

public class Breathing : MonoBehaviour
{
    public float amount = 0.03f;
    public float period = 3f;

    bool active;
    Vector3 restScale;

    void Awake()
    {
        restScale = transform.localScale;
    }

    public void SetActive(bool active)
    {
        this.active = active;
        if (!active)
            transform.localScale = restScale;
    }

    void Update()
    {
        if (active)
            transform.localScale = restScale * (1f + amount * Mathf.Sin(Time.time * 2f * Mathf.PI / period));
    }
}
