/*
 * Holds saved progress and audio settings in one shared instance. Load returns the cached instance
 * or deserializes one from a base64 PlayerPrefs string. When nothing comes back, it builds a fresh
 * instance with the first three levels unlocked and saves it at once.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PersistentData {

	public static PersistentData current;

	private const string prefsKey = "PersistentData";

	public LevelPersistentData[] levels;

	public static PersistentData Load(int levelCount) {
		// Once an instance is cached, later calls ignore levelCount.
		if (current != null) {
			return current;
		}

		current = (PersistentData)EasySerializer.DeserializeObjectFromBase64(PlayerPrefs.GetString(prefsKey, null));

		if (current == null) {
			current = new PersistentData();

			current.levels = new LevelPersistentData[levelCount];
			for (int i = 0; i < levelCount; i++) {
				current.levels[i] = new LevelPersistentData();
			}
			for (int i = 0; i < 3; i++) {
				current.levels[i].unlocked = true;
			}

			Save();
		}
		return current;
	}

	public static void Save() {
		if (current != null) {
			PlayerPrefs.SetString(prefsKey, EasySerializer.SerializeObjectToBase64(current));
			PlayerPrefs.Save();
		}
	}

	public bool musicEnabled = true;
	public bool sfxEnabled = true;
}

[System.Serializable]
public class LevelPersistentData {
	public bool unlocked;
	public bool finished;
	public float bestTime;
	public int stars;
}
