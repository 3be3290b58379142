// Stands in for Unity's UnityEngine.Application and RuntimePlatform (engine stand-in): a Linux player.
using System;

namespace UnityEngine {
	public enum RuntimePlatform { Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

	public static class Application {
		/// <summary>
		/// Always LinuxPlayer here; Unity reports the platform it actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		public static int targetFrameRate { get; set; } = -1;

		public static void Quit() => Environment.Exit(0);
	}
}
