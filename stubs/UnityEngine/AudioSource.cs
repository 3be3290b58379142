// Stands in for Unity's UnityEngine.AudioSource (engine stand-in): no sound is made; playing lasts from Play
// until Stop or Pause.
namespace UnityEngine {
	public class AudioSource : Behaviour {
		bool playing, paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;

		public bool isPlaying => playing && !paused;

		public void Play() { playing = true; paused = false; }
		public void PlayDelayed(float delay) { Play(); }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { } // no sound; isPlaying is the clip's alone, as in Unity
		public void Stop() { playing = false; paused = false; }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
	}
}
