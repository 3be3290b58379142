/*
 * On Start, moves to the player and plays every child particle system; level must be set first.
 */
using UnityEngine;

public class Fireworks : MonoBehaviour
{
    [HideInInspector]
    public LevelController level;

    void Start()
    {
        transform.position = level.player.transform.position;
        foreach (var particles in GetComponentsInChildren<ParticleSystem>())
            particles.Play();
    }
}
