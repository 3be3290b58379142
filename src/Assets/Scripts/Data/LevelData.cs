/*
 * Per-level settings stored as a ScriptableObject asset that can be created from the editor's
 * Create menu: gravity and freeze flags, the gem target, a reference time that WinGame uses to
 * award stars, and grid-placed gravity ports, workarounds and a hint.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "level")]
public class LevelData : ScriptableObject
{
	public string levelName;
	public string resourcePath;
	public bool gravity;
	public bool freezeZonks;
	public int infotronsNeeded;
	public float bestTime;
	public GravityPort[] gravityPorts;
	public Workaround[] workarounds;
	public Hint hint;
	public override string ToString()
	{
		return levelName;
	}
}

[System.Serializable]
public class GravityPort
{
	public int x;
	public int y;
	public bool gravity;
	public bool freezeEnemies;
	public bool freezeZonks;
}

[System.Serializable]
public class Hint
{
	public HintType hintType;
	public int x;
	public int y;
}

[System.Serializable]
public class Workaround
{
	public WorkaroundType type;
	public int x;
	public int y;
}
