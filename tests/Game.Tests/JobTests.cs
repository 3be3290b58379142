/*
 * Plays the game end to end through text commands: each test opens the menu or a level, then holds
 * keys, swipes, taps or clicks buttons by name and waits a number of frames. Afterwards it checks
 * whole lines of the printed screen and a few live objects. Cells are named as (column, row from
 * the top), matching `show`. Murphy.x and Murphy.y count rows from the bottom instead, so IsAt
 * converts between the two. A NewRun inside a test restarts the program against the progress saved
 * so far, which is how the persistence tests see the next launch.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests : GameTest
{
	/// <summary>
	/// Holds the keys for 15 frames per cell, minus 7, then lets 10 frames settle: one cell is an
	/// 8-frame hold and four cells a 53-frame hold.
	/// </summary>
	static void Go(string keys, int cells) => Run($"hold {keys} {15 * cells - 7}", "wait 10");
	/// <summary>
	/// The extra 20 frames let a pass through a port end before the next command.
	/// </summary>
	static void Port(string keys, int cells = 1) { Go(keys, cells); Wait(20); }
	static void Wait(int frames) => Run("wait " + frames);
	/// <summary>
	/// Advances one frame at a time until done is true or the frame limit runs out; it never fails
	/// by itself, so the assertion after it is what catches a state that was never reached.
	/// </summary>
	static void Until(Func<bool> done, int frames = 600) { for (int i = 0; i < frames && !done(); i++) Wait(1); }
	/// <summary>
	/// Each line must equal a whole screen line, not just appear inside one.
	/// </summary>
	static void Shows(params string[] lines) { foreach (var l in lines) Assert.Contains(l, Screen); }
	static void Hides(params string[] lines) { foreach (var l in lines) Assert.DoesNotContain(l, Screen); }
	/// <summary>
	/// Rows count from the top while Murphy.y counts from the bottom; in these 24-row levels row 1
	/// is y 22, hence 23 - row.
	/// </summary>
	static void IsAt(int x, int row) { Assert.Equal(x, Murphy.x); Assert.Equal(23 - row, Murphy.y); }
	/// <summary>
	/// Reads whether the lightning ground on that cell is firing right now; the cell must carry a
	/// LightingGround component.
	/// </summary>
	static bool Sparks(int x, int row) => At(x, row).gameObject.GetComponent<LightingGround>().fire;
	/// <summary>
	/// The route that wins level 1; the last 200 frames let the win dialog appear before anything
	/// is read.
	/// </summary>
	static void WinLevel1() { Go("right", 4); Go("left", 4); Go("down", 3); Go("right", 11); Go("down", 3); Go("left", 9); Wait(200); }
	static void WinLevel4() { Port("left", 3); Port("down"); Go("right", 3); Port("up"); Go("right", 2); Wait(200); }

	[Fact]
	public void MenuOpensOnFirstUnfinishedLevel()
	{
		// A first run with no saved progress opens on level 1, with no best time, no stars and no
		// lock.
		Shows("text LevelNumber: 001", "text LevelName: BASICS", "text Timer: --:--:--");
		Hides("image Star1: star", "image LockPanel: lock");
		// Marks level 1 finished in 25 seconds with 2 stars and saves it, so the next run starts
		// past it.
		var first = PersistentData.current.levels[0];
		first.finished = true;
		first.bestTime = 25;
		first.stars = 2;
		PersistentData.Save();
		NewRun();
		Shows("text LevelNumber: 002", "text LevelName: ENEMIES", "text Timer: --:--:--");
		// A one-frame left press steps the menu back one level, and the 60 frames let the scroll
		// end; 25 seconds prints as 00:00:25, with two of the three stars lit.
		Run("hold left 1", "wait 60");
		Shows("text LevelNumber: 001", "text Timer: 00:00:25", "image Star1: star", "image Star2: star");
		Hides("image Star3: star");
	}

	[Fact]
	public void BrowseWithKeysAndSwipesLockedLevelCannotBePlayed()
	{
		Run("hold right 1", "wait 60");
		Shows("text LevelNumber: 002", "text LevelName: ENEMIES");
		// A leftward swipe of half the screen over 10 frames goes to the next level, like the
		// right key; the rightward swipe further down goes back.
		Run("swipe -0.5 0 10", "wait 60");
		Shows("text LevelNumber: 003", "text LevelName: PORTS");
		Run("hold right 1", "wait 60");
		// On a first run level 4 is locked: it shows the lock, has no play image and no timer
		// text, and Enter still leaves the menu open 90 frames later.
		Shows("text LevelNumber: 004", "text LevelName: GRAVITY", "image LockPanel: lock");
		Hides("image play: play", "text Timer: --:--:--");
		Run("hold enter 1", "wait 90");
		Shows("scene Menu");
		Run("swipe 0.5 0 10", "wait 60");
		Shows("text LevelNumber: 003", "image play: play");
	}

	[Fact]
	public void MusicAndSoundButtonsAreSavedForTheNextRun()
	{
		// Each button toggles its setting, and turning music off takes the fader's volume to 0;
		// NewRun shows both choices survive a restart.
		Run("click music", "click sfx", "wait 60");
		Shows("image musicIcon: musicOff", "image sfxIcon: speakerOff");
		Assert.Equal(0, MusicSingleton.Instance.musicFader.volume);
		NewRun();
		Shows("image musicIcon: musicOff", "image sfxIcon: speakerOff");
		Assert.Equal(0, MusicSingleton.Instance.musicFader.volume);
		// Turning only the music back on shows the two settings are saved separately: music on at
		// volume 1, while sound stays off.
		Run("click music", "wait 60");
		NewRun();
		Shows("image musicIcon: musicOn", "image sfxIcon: speakerOff");
		Assert.Equal(1, MusicSingleton.Instance.musicFader.volume);
	}

	[Fact]
	public void PlayOpensTheChosenLevel()
	{
		// Play does not switch scenes at once: 5 frames after Enter the menu is still up, and 60
		// frames later the level is.
		Run("hold enter 1", "wait 5");
		Shows("scene Menu");
		Wait(60);
		Shows("scene Scene", "text Infotrons: 003", "text Floppies: 000");
		Assert.StartsWith("#M.*.*.o  .o ###", Row(1));
		NewRun();
		// Level 2 opened by the play button after scrolling right; its first row and infotron
		// count differ from level 1's.
		Run("hold right 1", "wait 60", "click play", "wait 90");
		Shows("scene Scene", "text Infotrons: 004");
		Assert.StartsWith("#M.d.d.,,.", Row(1));
	}

	[Fact]
	public void MurphyMovesDigsAndStopsAtWalls()
	{
		// From the start at (1, 1), one step right puts Murphy on column 2 and leaves column 1
		// empty.
		Play(1);
		Go("right", 1);
		IsAt(2, 1);
		Assert.StartsWith("# M*", Row(1));
		// The wall below him at (2, 2) blocks the down move, so he stays where he is.
		Go("down", 1);
		IsAt(2, 1);
		// Swipes move him as keys do: a negative x swipe goes left and a negative y swipe goes
		// down.
		Run("swipe -0.2 0 5", "wait 20");
		IsAt(1, 1);
		Run("swipe 0 -0.2 5", "wait 20");
		IsAt(1, 2);
		Assert.StartsWith("#  *", Row(1));
		Assert.StartsWith("#M#", Row(2));
	}

	[Fact]
	public void EatInfotronsAndRedDisks()
	{
		// Level 1's infotron counter counts down from 3, while level 2's floppy counter counts up.
		Play(1);
		Go("right", 2);
		Shows("text Infotrons: 002");
		Go("right", 2);
		Shows("text Infotrons: 001");
		Play(2);
		Go("right", 2);
		// The 30 extra frames let the pickup finish before the counter is read.
		Wait(30);
		Shows("text Floppies: 001");
		Go("right", 2);
		Wait(30);
		Shows("text Floppies: 002");
		Assert.StartsWith("#    M.", Row(1));
	}

	[Fact]
	public void ZonksAndInfotronsFallRollAndKill()
	{
		Play(1);
		// After 60 frames the zonk that began at (11, 1) has rolled down to (12, 2).
		Wait(60);
		Assert.Equal(' ', Row(1)[11]);
		Assert.Equal('o', Row(2)[12]);
		// Down 3 and right 11 bring Murphy to (12, 4), under a row of ground.
		Go("down", 3);
		Go("right", 11);
		Wait(20);
		Assert.StartsWith("#   o     * M#", Row(4));
		Assert.StartsWith("# .. ..... ..#", Row(3));
		// The step up and back empties columns 11 and 12 of row 3; 120 frames later Murphy's cell
		// is empty and the game is over.
		Go("up", 1);
		Go("down", 1);
		Wait(120);
		Assert.StartsWith("# #########= #", Row(2));
		Assert.StartsWith("# .. .....   #", Row(3));
		Assert.StartsWith("#   o     *  #", Row(4));
		Shows("text GameOver: GAME OVER");
	}

	[Fact]
	public void PushZonksAndDisks()
	{
		Play(1);
		// Holding right for 120 frames pushes the zonk from column 7 to 9, with Murphy following
		// to 8.
		Go("right", 5);
		Run("hold right 120", "wait 30");
		Assert.StartsWith("#       Mo.  #", Row(1));
		Play(3);
		Port("right", 2);
		Port("right");
		Port("down");
		Go("left", 1);
		Run("hold left 30", "wait 30");
		Assert.StartsWith("#.. M ", Row(3));
		Assert.Equal('y', Row(4)[1]);
		// From (1, 3), holding down moves Murphy into row 4 and pushes the 'y' below him from row
		// 4 to row 5.
		Go("left", 3);
		Run("hold down 30", "wait 30");
		IsAt(1, 4);
		Assert.Equal('y', Row(5)[1]);
	}

	[Fact]
	public void EnemiesFollowWallsKillAndDie()
	{
		Play(2);
		// Takes twenty snapshots 15 frames apart of columns 9 to 17 in rows 1 to 3. More than five
		// distinct snapshots means the enemies keep moving, and each snapshot must show one or two
		// 's' cells.
		var seen = Enumerable.Range(0, 20).Select(i => { Wait(15); return string.Join("", new[] { 1, 2, 3 }.Select(r => Row(r).Substring(9, 9))); }).ToList();
		Assert.True(seen.Distinct().Count() > 5);
		Assert.All(seen, s => Assert.InRange(s.Count(c => c == 's'), 1, 2));
		// Murphy waits at column 6 until the sparking ground at columns 7 and 8 goes quiet, then
		// walks on until he is destroyed; the run ends with one scissors counted and the game
		// lost.
		Go("right", 5);
		Until(() => !Sparks(7, 1) && !Sparks(8, 1));
		Go("right", 4);
		Until(() => Murphy == null);
		Wait(70);
		Assert.Equal(1, Level.stats.scissors);
		Shows("text GameOver: GAME OVER");
	}

	[Fact]
	public void ExplosionsChainAndBreakChips()
	{
		Play(2);
		// This route eats both red disks and ends at (5, 3), where space drops a disk, and Murphy
		// then leaves to (2, 3). The blast marks show '@', and the '*' infotrons left afterwards
		// come with an electron counted as destroyed.
		Go("right", 4);
		Go("left", 4);
		Go("down", 2);
		Go("right", 4);
		Run("hold space 150");
		Go("left", 3);
		Until(() => Row(3)[5] == '@');
		Assert.StartsWith("# ####@)A#", Row(2));
		Assert.StartsWith("# M @@@.V#", Row(3));
		Assert.StartsWith("#*.X##@##", Row(4));
		Wait(120);
		Assert.StartsWith("# #### )A#", Row(2));
		Assert.StartsWith("# M  ***V#", Row(3));
		Assert.StartsWith("#*.X##*##", Row(4));
		Assert.Equal(1, Level.stats.electrons);
		Play(3);
		Port("right", 2);
		Port("right");
		Go("right", 1);
		Run("hold space 130");
		// In level 3 a disk dropped beside the port blows out column 6 of row 2's wall.
		Port("left", 2);
		Wait(150);
		Assert.StartsWith("#  >M-   #", Row(1));
		Assert.StartsWith("###### #", Row(2));
	}

	[Fact]
	public void RedDiskTicksOrangeDiskLandsTerminalDetonates()
	{
		Play(2);
		Go("right", 2);
		Wait(20);
		Shows("text Floppies: 001");
		Run("hold space 130");
		// The dropped disk 'D' at (3, 1) blows columns 2 to 4. Murphy at column 1 and the disk at
		// column 5 are both outside that square.
		Go("left", 2);
		Assert.StartsWith("#M D.", Row(1));
		Shows("text Floppies: 000");
		Until(() => Row(1)[3] == '@');
		Assert.StartsWith("#M@@@d", Row(1));
		Play(3);
		Port("right", 2);
		Port("right");
		Port("down");
		Go("left", 1);
		// After the push Murphy stands at (4, 3), and row 6 has lost its wall at column 3.
		Run("hold left 30", "wait 120");
		IsAt(4, 3);
		Assert.StartsWith("### ##", Row(6));
		Go("right", 2);
		// Touching the terminal sets off the blasts shown in row 3, which have cleared 90 frames
		// later.
		Port("up");
		Go("right", 2);
		Assert.StartsWith("#@@    .@@@.*", Row(3));
		Wait(90);
		Assert.StartsWith("#      .   .*..#", Row(3));
		Assert.StartsWith("# # ###", Row(4));
	}

	[Fact]
	public void PortsLetMurphyThroughTheirWayOnly()
	{
		Play(3);
		// Level 3's ports: the one at (3, 1) passes only rightward, so going back left leaves
		// Murphy at column 4; the one at (5, 1) passes both ways; the one at (6, 2) links rows 1
		// and 3.
		Port("right", 2);
		IsAt(4, 1);
		Port("left");
		IsAt(4, 1);
		Port("right");
		IsAt(6, 1);
		Port("left");
		IsAt(4, 1);
		Port("right");
		Port("down");
		IsAt(6, 3);
		Port("up");
		IsAt(6, 1);
		Play(4);
		Assert.Equal('o', Row(1)[8]);
		Port("left", 3);
		Port("down");
		IsAt(1, 4);
		// Level 4's port at (1, 2) turns gravity on, freezes enemies and frees zonks. The zonk at
		// (8, 1) therefore falls to row 3 within 30 frames, while the enemy's row and animator
		// stay still.
		Assert.True(Murphy.gravity && Level.freezeEnemies && !Level.freezeZonks);
		var enemy = Row(8);
		Wait(30);
		Assert.Equal('o', Row(3)[8]);
		Assert.Equal(enemy, Row(8));
		Assert.False(Level.enemies[0].gameObject.GetComponentInChildren<Animator>().enabled);
		// The up port at (4, 3) takes Murphy to (4, 2) and undoes all three settings, restarting
		// the enemy's animator.
		Go("right", 3);
		Port("up");
		IsAt(4, 2);
		Assert.False(Murphy.gravity || Level.freezeEnemies || Level.freezeZonks);
		Assert.True(Level.enemies[0].gameObject.GetComponentInChildren<Animator>().enabled);
	}

	[Fact]
	public void LookAroundTakesWithoutMoving()
	{
		Play(2);
		Go("right", 1);
		// Space with a direction takes the disk at (3, 1) while Murphy stays at (2, 1).
		Run("hold space+right 30", "wait 30");
		IsAt(2, 1);
		Assert.StartsWith("# M .d", Row(1));
		Shows("text Floppies: 001");
		Go("left", 1);
		Go("down", 2);
		// The same with down takes the infotron at (1, 4) while Murphy stays at (1, 3).
		Run("hold space+down 30", "wait 10");
		IsAt(1, 3);
		Assert.Equal(' ', Row(4)[1]);
		Shows("text Infotrons: 003");
		// A tap followed by a swipe does it by touch: the ground at (2, 3) is taken and Murphy
		// does not move.
		Run("tap", "swipe 0.2 0 20", "wait 10");
		IsAt(1, 3);
		Assert.Equal(' ', Row(3)[2]);
	}

	[Fact]
	public void SparkingBugGroundKills()
	{
		Play(2);
		Go("right", 5);
		// Murphy steps onto (7, 1) only once it stops sparking, then waits for (8, 1) to spark
		// before stepping onto it; that leaves a blast there and ends the game.
		Until(() => !Sparks(7, 1));
		Go("right", 1);
		IsAt(7, 1);
		Until(() => Sparks(8, 1));
		Go("right", 1);
		Assert.Equal('@', Row(1)[8]);
		Wait(70);
		Shows("text GameOver: GAME OVER");
	}

	[Fact]
	public void ExitOpensOnEnoughInfotronsAndWins()
	{
		Play(2);
		// After this route Murphy is still at (3, 3) 200 frames later, canExit is false and no
		// Next button shows.
		Go("down", 2);
		Go("right", 2);
		Go("down", 1);
		Wait(200);
		IsAt(3, 3);
		Assert.False(Level.canExit);
		Hides("button next");
		Play(1);
		WinLevel1();
		// Winning level 1 takes 5 to 33 seconds, and the Time text prints the seconds in two
		// digits. The win gives all three stars and saves progress with level 4 (index 3)
		// unlocked.
		Assert.InRange(Level.stats.elapsed.TotalSeconds, 5, 33);
		Shows($"text Time: 00:00:{Level.stats.elapsed.Seconds:00}", "text InfotronCount: 3", "image WinStar3: star", "button next", "button restart", "button menu");
		var saved = PersistentData.current.levels;
		Assert.True(saved[0].finished && saved[3].unlocked);
		// Next returns to the menu, which now shows level 2.
		Run("click next", "wait 120");
		Shows("scene Menu", "text LevelNumber: 002");
	}

	[Fact]
	public void DeathShowsGameOverWithRestartAndMenu()
	{
		Play(2);
		// Murphy drops a disk where he stands and stays. Game over is not shown after 60 frames,
		// but 150 frames later it is.
		Go("right", 2);
		Run("hold space 150");
		Wait(60);
		Hides("text GameOver: GAME OVER");
		Wait(150);
		Shows("text GameOver: GAME OVER", "button restart", "button menu");
		// Restart rebuilds the level: no disks held and Murphy back at (1, 1). Menu after the same
		// death returns to the menu on the level just played.
		Run("click restart", "wait 90");
		Shows("scene Scene", "text Floppies: 000");
		Hides("text GameOver: GAME OVER");
		IsAt(1, 1);
		Go("right", 2);
		Run("hold space 150", "wait 210", "click menu", "wait 90");
		Shows("scene Menu", "text LevelNumber: 002");
	}

	[Fact]
	public void PauseStopsTimeAndResumesRestartsOrExits()
	{
		Play(1);
		// While paused, a move changes nothing; after Resume the moves work again.
		Run("hold escape 1", "wait 30");
		Shows("button resume", "button restart", "button exit");
		Go("right", 1);
		IsAt(1, 1);
		Run("click resume", "wait 30");
		Hides("button resume");
		Go("right", 2);
		IsAt(3, 1);
		// Restart from the pause menu puts Murphy back at the start with all 3 infotrons; Exit
		// goes to the menu on level 1.
		Run("click pause", "wait 30", "click restart", "wait 90");
		IsAt(1, 1);
		Shows("text Infotrons: 003");
		Run("hold escape 1", "wait 30", "click exit", "wait 90");
		Shows("scene Menu", "text LevelNumber: 001");
	}

	[Fact]
	public void HintsShowOnTheirCell()
	{
		Play(2);
		// In level 2 the hint text is empty on (1, 2) and filled on (1, 3). In level 1 it is empty
		// at first and filled 300 frames later without any move.
		Go("down", 1);
		Shows("text Hint: ");
		Go("down", 1);
		Shows("text Hint: Double Tap and Swipe Down");
		Play(1);
		Shows("text Hint: ");
		Wait(300);
		Shows("text Hint: Swipe to move");
	}

	[Fact]
	public void EffectsRunWithoutErrors()
	{
		// Anything written to Console.Error is captured and must be empty. The old writer is
		// restored in finally, so a failing assertion does not leave it redirected for later
		// tests.
		var errors = new StringWriter();
		var old = Console.Error;
		Console.SetError(errors);
		try
		{
			// Enters the level through the menu's Enter key rather than Play, then runs the level
			// 1 route; the camera must stay within one unit of Murphy on x.
			Run("wait 120", "hold enter 1", "wait 120");
			Go("right", 4);
			Go("left", 4);
			Go("down", 3);
			Go("right", 11);
			Assert.InRange(Camera.main.transform.position.x - Murphy.transform.position.x, -1, 1);
			Go("up", 1);
			Go("down", 1);
			Wait(200);
		}
		finally
		{
			Console.SetError(old);
		}
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void ProgressPersistsBetweenRuns()
	{
		Play(1);
		WinLevel1();
		Shows("button next");
		// The next run opens on level 2 with no time. Level 1 keeps its three stars, and level 4
		// is unlocked, with the play image and no lock, unlike on a first run.
		NewRun();
		Shows("text LevelNumber: 002", "text Timer: --:--:--");
		Run("hold left 1", "wait 60");
		Shows("text LevelNumber: 001", "image Star3: star");
		Run("hold right 1", "wait 60", "hold right 1", "wait 60", "hold right 1", "wait 60");
		Shows("text LevelNumber: 004", "image play: play");
		Hides("image LockPanel: lock");
	}
}
