/*
 * Builds a level from the LevelBuilder asset when the scene starts, and applies the stored sound
 * settings to the shared audio faders. Start finds the Player and builds level currentLevel. It
 * then makes sure persistent data is loaded before reading the volume flags from it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {
	[HideInInspector] public LevelController level;
	[HideInInspector] public Player player;
	public LevelBuilder levelBuilder;

	public static int currentLevel;
	public static float musicVolume = 1;
	public static float sfxVolume = 1;

	private static bool _volumeInitialized = false;

	void Awake() {
		Application.targetFrameRate = 60;
	}

	void Start () {
		player = FindObjectOfType<Player>();
		// currentLevel is static, so an index set before a scene load carries into the new scene
		// and picks the level built here.
		LoadLevel(currentLevel);

		if (PersistentData.current == null)
			PersistentData.Load(levelBuilder.levels.Length);
		InitVolumeSettings();
	}		

	public void LoadLevel(int index) {
		// Replaces any previous LevelController component on this object with a new one. Data,
		// player links and the speed limit are set before Build reads them.
		if (level) Destroy(level);
		level = gameObject.AddComponent<LevelController>();
		level.data = levelBuilder.levels[index];
		level.player = player;
		level.player.level = level;
		level.maxVelocity = player.speed;
		level.levelCount = levelBuilder.levels.Length;
		levelBuilder.Build(level);
	}

	public static void InitVolumeSettings() {
		// The static flag means the settings are applied once per application run, even across
		// scene reloads. Each volume is either full (1) or muted (0), and the menu fader follows
		// the sound effects setting.
		if (_volumeInitialized) return;
		_volumeInitialized = true;
		musicVolume = PersistentData.current.musicEnabled ?  1 : 0;
		sfxVolume   = PersistentData.current.sfxEnabled   ?  1 : 0;
		MusicSingleton.Instance.musicFader.SetVolume(musicVolume);
		MusicSingleton.Instance.sfxFader.SetVolume(sfxVolume);
		MusicSingleton.Instance.menuFader.SetVolume(sfxVolume);
		MusicSingleton.Instance.masterFader.SetVolume(1);
		if (musicVolume > 0 && !MusicSingleton.Instance.musicAudio.isPlaying) MusicSingleton.Instance.musicAudio.Play();
	}
}
