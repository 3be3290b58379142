/*
 * An asset, created from the Assets create menu with the file name prefabs, that holds shared
 * prefab and audio clip references set in the Inspector. Scripts can reach these through one
 * object instead of each keeping its own fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "prefabs")]
public class SharedPrefabs : ScriptableObject
{
	public GameObject touchableBoard, circuitTrail, backgroundCube;
	public GameObject explosion, gem, rock, scissors, starEnemy, floppyConsumable, floppyLaunchable, floppyPushable;
	public GameObject floppyDrop, floppyReveal, ground, wall, border, barrier, redLed, greenLed, blueLed;
	public GameObject terminal, exit, exitReveal, exitEvaporate, fireworks, teleport, teleportBi, teleportCross;
	public GameObject doubleWall, breakWallA, breakWallB, sparks, bugLightning, wallImpact, rockImpactSound;
	public GameObject consumeGem, consumeGemSlow, consumeFloppy;
	public GameObject[] gadgets;
	public AudioClip collectSingleSound, collectMultiSound, zonkRoll, unlockClip, lockedDoorClip, flourishClip, swoopClip, longSwoopClip;
	public AudioClip[] floppyCollectSounds, explosionSounds, zonkImpacts, zonkDullImpacts, zonkPush;
}
