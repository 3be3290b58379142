/*
 * Keeps one audio object alive across scene loads, with its music and menu sources and one fader
 * for each mixer volume parameter. A later copy destroys itself in Awake before it creates any
 * faders.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicSingleton : MonoBehaviour {

	public AudioSource musicAudio;
	public AudioSource menuAudio;
	public AudioMixer audioMixer;

	[HideInInspector]
	public AudioFader masterFader;
	[HideInInspector]
	public AudioFader musicFader;
	[HideInInspector]
	public AudioFader sfxFader;
	[HideInInspector]
	public AudioFader menuFader;

	private static MusicSingleton instance = null;

	public static MusicSingleton Instance {
		get { return instance; }
	}

	void Awake () {
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
			return;
		} else {
			instance = this;
		}

		masterFader = new AudioFader(audioMixer, "masterVolume");
		sfxFader = new AudioFader(audioMixer, "sfxVolume");
		musicFader = new AudioFader(audioMixer, "musicVolume");
		menuFader = new AudioFader(audioMixer, "menuVolume");

		musicFader.AfterFading += MusicFader_AfterFading;

		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Runs after each music fade, and stops playback only when the fader's volume ends at exactly
	/// 0.
	/// </summary>
	void MusicFader_AfterFading () {
		if (musicFader.volume == 0f) {
			musicAudio.Stop();
		}
	}

	public void PlayClickSound () {
		menuAudio.Play();
	}
}
