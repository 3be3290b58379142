// Stands in for Unity's UnityEngine.SceneManagement (engine stand-in): the scenes are the host's builders.
namespace UnityEngine.SceneManagement {
	public struct Scene {
		internal Scene(string name, int buildIndex) {
			this.name = name;
			this.buildIndex = buildIndex;
		}

		public string name { get; }
		public int buildIndex { get; }
	}

	public static class SceneManager {
		public static Scene GetActiveScene() => EngineHost.activeScene;

		public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName, -1);

		public static void LoadScene(int sceneBuildIndex) => EngineHost.LoadScene(null, sceneBuildIndex);
	}
}
