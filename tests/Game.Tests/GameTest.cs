using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as examples/Play does: the same scenes, frames and commands, in a fresh world with its own
// PlayerPrefs file.
public abstract class GameTest : IDisposable
{
	readonly string prefs = Path.GetTempFileName();

	protected GameTest()
	{
		// GetTempFileName creates the file, so it is deleted here and the first run starts with no
		// saved progress at all.
		File.Delete(prefs);
		NewRun();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		File.Delete(prefs);
	}

	// A new run of the program: a fresh world and fresh statics, the same PlayerPrefs file.
	protected void NewRun()
	{
		EngineHost.Reset();
		PlayerPrefs.FilePath = prefs;
		// These statics outlive EngineHost.Reset, so each is set back to its start value here. The
		// private ones are reached by reflection, and renaming them breaks every test.
		PersistentData.current = null;
		MenuController.selectedLevel = 1;
		MenuController.scheduleLevelScrollDir = 0;
		typeof(MenuController).GetField("firstLoad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		typeof(GameController).GetField("_volumeInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		GameController.currentLevel = 0;
		Scenes.Register();
		SceneManager.LoadScene("Menu");
		Run("wait 5");
	}

	// Opens level n (1-based) as the menu's Play does, and waits for the fade-in.
	protected void Play(int n)
	{
		// currentLevel is 0-based, so level 1 is index 0.
		GameController.currentLevel = n - 1;
		SceneManager.LoadScene("Scene");
		Run("wait 60");
	}

	protected static void Run(params string[] commands)
	{
		foreach (var c in commands) Program.Run(c);
	}

	// The screen as `show` prints it, a line each.
	protected static string[] Screen => Program.Show().Split('\n');

	// The level's row y counted from the top, as `show` prints it.
	protected static string Row(int y) => Screen[1 + y];

	protected static LevelController Level => UnityEngine.Object.FindObjectOfType<LevelController>();
	protected static Player Murphy => UnityEngine.Object.FindObjectOfType<Player>();
	/// <summary>
	/// Level indexes y from the bottom, and tests count rows from the top. In a 24-high level, row
	/// 1 is y 22.
	/// </summary>
	protected static Cell At(int x, int rowFromTop) => Level[x, Level.height - 1 - rowFromTop];
}
