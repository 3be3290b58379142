/*
 * Checks the rules one at a time below whole-game play. Each test builds a level through Play,
 * then calls cells, ports, the terminal, explosions, disks, the win logic, saved data, audio
 * faders or the geometry helper directly, between frame waits. Cells are named (column, row from
 * top) through At, and directions as {dx, dy} pairs with y pointing up. Several tests change state
 * in the middle of a level, for example a gem placed by Occupy or a best time written into
 * Level.data, so a rule can be reached without playing up to it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on, each reached from a level built as the program builds it.
public class RuleTests : GameTest
{
	/// <summary>
	/// Direction pairs {dx, dy}; y grows upward, so D, {0, -1}, leads to the row printed below.
	/// </summary>
	static readonly int[] R = { 1, 0 }, L = { -1, 0 }, U = { 0, 1 }, D = { 0, -1 };
	static void Wait(int frames) => Run("wait " + frames);
	/// <summary>
	/// Reads a mixer parameter in decibels; the tests expect -80 for a silenced channel and 0 for
	/// full volume.
	/// </summary>
	static float Db(string p) { MusicSingleton.Instance.audioMixer.GetFloat(p, out var v); return v; }
	/// <summary>
	/// True while any cell of the grid holds an Explosion.
	/// </summary>
	static bool Exploding => Level.grid.Cast<Cell>().Any(c => c.movable is Explosion);
	/// <summary>
	/// Compares the six cell properties as one tuple, so a failure prints them all; gadget and wall
	/// kind default to none and simple.
	/// </summary>
	static void Kind(Cell c, bool wall, bool destructible, bool ground, bool empty, Gadget g = Gadget.None, WallKind k = WallKind.Simple) =>
		Assert.Equal((wall, destructible, ground, empty, g, k), (c.isWall, c.isDestructible, c.isGround, c.isEmpty, c.gadget, c.wallKind));
	/// <summary>
	/// A port must be a Teleport with the given flags that is destructible but not wall, ground or
	/// empty.
	/// </summary>
	static void Port(Cell c, int flags)
	{
		Assert.Equal(flags, Assert.IsType<Teleport>(c).flags);
		Kind(c, false, true, false, false);
	}

	// LevelBuilder: every colour of the level images gives its cell
	[Fact]
	public void BuilderTurnsEachColourIntoItsCell()
	{
		Play(1);
		// (0, 0) is the border, an indestructible wall; (11, 2) is a destructible wall; (8, 1) is
		// empty; (2, 1) is plain ground without lightning.
		Kind(At(0, 0), true, false, false, false);
		Kind(At(11, 2), true, true, false, false);
		Kind(At(8, 1), false, false, false, true);
		Kind(At(2, 1), false, true, true, false);
		Assert.False(At(2, 1).hasLightning);
		// A gem or zonk is a movable held by a cell that still counts as empty, as the Kind check
		// on (3, 1) below shows.
		Assert.IsType<Gem>(At(3, 1).movable);
		Assert.IsType<Rock>(At(7, 1).movable);
		// Murphy starts on a placeholder movable at (1, 1); since his y counts from the bottom,
		// row 1 of a 24-row level is y 22.
		Assert.Same(Level.player.movable, Assert.IsType<PlayerPlaceholder>(At(1, 1).movable));
		Assert.Equal((1, 22), (Murphy.x, Murphy.y));
		Kind(At(3, 1), false, false, false, true);
		Kind(At(3, 7), true, true, false, false, Gadget.Exit);
		// Row 9, columns 1 to 10, holds one of each gadget, and all of them are indestructible
		// walls.
		var gadgets = new[] { Gadget.RedLed, Gadget.GreenLed, Gadget.BlueLed, Gadget.Barrier, Gadget.Capacitor1, Gadget.Capacitor2, Gadget.Capacitor3, Gadget.Resistor1, Gadget.Resistor2, Gadget.Resistor3 };
		for (int i = 0; i < gadgets.Length; i++) Kind(At(1 + i, 9), true, false, false, false, gadgets[i]);

		Play(2);
		Kind(At(7, 1), false, true, true, false);
		Assert.True(At(7, 1).hasLightning);
		Assert.NotNull(At(7, 1).gameObject.GetComponent<LightingGround>());
		Assert.IsType<FloppyConsumable>(At(3, 1).movable);
		Assert.IsType<StarsEnemy>(At(6, 4).movable);
		// The enemies are compared sorted by type name, so the list's own order does not matter.
		Assert.Equal(new[] { typeof(Scissors), typeof(StarsEnemy) }, Level.enemies.Select(e => e.GetType()).OrderBy(t => t.Name));
		// The double chip pieces are destructible walls whose kind tells which half each one is.
		Kind(At(6, 2), true, true, false, false, k: WallKind.ComboLeft);
		Kind(At(7, 2), true, true, false, false, k: WallKind.ComboRight);
		Kind(At(8, 2), true, true, false, false, k: WallKind.ComboTop);
		Kind(At(8, 3), true, true, false, false, k: WallKind.ComboBottom);

		Play(3);
		Port(At(3, 1), 1);
		Port(At(5, 1), 5);
		Port(At(6, 2), 15);
		Assert.IsType<FloppyPushable>(At(4, 3).movable);
		Assert.IsType<FloppyLaunchable>(At(9, 3).movable);
		Kind(Assert.IsType<Terminal>(At(8, 1)), true, true, false, false, Gadget.Terminal);
		// A plain port carries no gravity settings.
		Assert.Null(((Teleport)At(3, 1)).gravityPort);

		Play(4);
		Port(At(2, 1), 4);
		Port(At(1, 2), 10);
		Port(At(4, 3), 8);
		var special = ((Teleport)At(1, 2)).gravityPort;
		Assert.Equal((true, true, false), (special.gravity, special.freezeEnemies, special.freezeZonks));
		Assert.False(((Teleport)At(4, 3)).gravityPort.gravity);
		// Level 4 starts with zonks frozen, so its zonk stays at (8, 1) until a special port frees
		// it.
		Assert.True(Level.freezeZonks);
		Assert.IsType<Rock>(At(8, 1).movable);
	}

	// Cell: Occupy, Abandon letting things fall in, CanBeOccupied's two flags, CanMovableSlide, the delay workaround
	[Fact]
	public void CellOccupyAbandonAndFreeness()
	{
		Play(1);
		var roller = At(11, 1).movable;
		// Waits up to 120 frames for the zonk at (11, 1) to start rolling, then checks its base
		// cell mid-slide: free by default, but not free when both flags are false.
		for (int i = 0; i < 120 && !roller.isSliding; i++) Wait(1);
		var slideBase = At(11, 1);
		Assert.True(slideBase.IsSlidingMovableBase());
		Assert.True(slideBase.CanBeOccupied());
		Assert.False(slideBase.CanBeOccupied(false, false));
		Wait(60);
		// Once the slide ends the zonk holds only (12, 2).
		Assert.Same(roller, At(12, 2).movable);
		Assert.Equal(new[] { At(12, 2) }, roller.occupiedCells);
		Assert.False(At(12, 2).setDelayOnFirstOccupy);
		Assert.True(roller.delayFirstFall);

		// The zonk at (4, 3) rests on (4, 4). Digging (4, 4) frees it but does not yet put the
		// zonk in the falling list.
		var under = At(4, 4);
		var zonk = At(4, 3).movable;
		Assert.False(under.CanBeOccupied());
		under.Dig(D, 0, false);
		Assert.True(under.CanBeOccupied(false, false));
		Assert.DoesNotContain(zonk, Level.fallingMovables);
		Movable a = new Gem(Level), b = new Gem(Level);
		under.Occupy(a);
		At(8, 1).Occupy(a);
		under.Occupy(a);
		// Three Occupy calls leave a on two cells: occupying a cell it already holds adds no
		// second entry.
		Assert.Equal(new[] { under, At(8, 1) }, a.occupiedCells);
		At(8, 1).Abandon(a);
		// With (8, 1) released, a still holds (4, 4), so that cell is not free even with the first
		// flag. Abandon by b, which never occupied it, changes nothing.
		Assert.False(under.CanBeOccupied(true));
		under.Abandon(b);
		Assert.Same(a, under.movable);
		Assert.DoesNotContain(zonk, Level.fallingMovables);
		// Only when a leaves does the zonk above join the falling list. (4, 3) then counts as free
		// with the first flag but not by default, and 30 frames later the zonk has moved down.
		under.Abandon(a);
		Assert.Empty(a.occupiedCells);
		Assert.Contains(zonk, Level.fallingMovables);
		Assert.True(At(4, 3).CanBeOccupied(true));
		Assert.False(At(4, 3).CanBeOccupied());
		Wait(30);
		Assert.Same(zonk, At(4, 4).movable);
		Assert.Null(At(4, 3).movable);

		// A zonk may slide off a destructible wall but not off the border, the exit, a gadget (the
		// capacitor at (5, 9)) or ground.
		Assert.True(At(11, 2).CanMovableSlide());
		Assert.False(At(0, 0).CanMovableSlide());
		Assert.False(At(3, 7).CanMovableSlide());
		Assert.False(At(5, 9).CanMovableSlide());
		Assert.False(At(2, 1).CanMovableSlide());
	}

	// Teleport: the ways a port lets Murphy through, a taken cell beyond, a blown-up port, a special port's settings
	[Fact]
	public void PortsLetThroughTheirWaysAndApplySettings()
	{
		Play(3);
		// With (2, 1) cleared first, the port at (3, 1) passes rightward only, (5, 1) both ways
		// along its row, and (6, 2) up and down but not left.
		At(2, 1).Dig(L, 0, false);
		Teleport one = (Teleport)At(3, 1), two = (Teleport)At(5, 1), cross = (Teleport)At(6, 2);
		Assert.Equal(new[] { true, false, false, false }, new[] { R, L, U, D }.Select(one.CanApplyMove));
		Assert.True(two.CanApplyMove(R) && two.CanApplyMove(L) && !two.CanApplyMove(D));
		Assert.True(cross.CanApplyMove(U) && cross.CanApplyMove(D) && !cross.CanApplyMove(L));
		var gem = new Gem(Level);
		// A gem on (6, 1), the cell beyond both the rightward and the upward passes, closes both
		// until it leaves.
		At(6, 1).Occupy(gem);
		Assert.False(two.CanApplyMove(R));
		Assert.False(cross.CanApplyMove(U));
		At(6, 1).Abandon(gem);
		Assert.True(two.CanApplyMove(R));
		// A blast at (4, 1) turns both neighbouring ports into plain cells. (5, 1) is then empty
		// but holds an explosion that lists that cell first.
		Level.Explode(At(4, 1));
		Assert.False(At(3, 1) is Teleport || At(5, 1) is Teleport);
		Kind(At(5, 1), false, false, false, true);
		Assert.Same(At(5, 1), At(5, 1).movable.occupiedCells[0]);

		Play(4);
		var electron = Level.enemies[0];
		// Two 16-frame left presses bring Murphy to (1, 1), y 22, with gravity off. A down press
		// through (1, 2) lands him at (1, 4), y 19, with gravity on, zonks freed and enemies
		// frozen: the zonk falls from (8, 1) to (8, 3) while the electron keeps its position.
		Run("hold left 16", "wait 10", "hold left 16", "wait 30");
		Assert.Equal((1, 22), (Murphy.x, Murphy.y));
		Assert.False(Murphy.gravity);
		Assert.IsType<Rock>(At(8, 1).movable);
		Run("hold down 16", "wait 30");
		Assert.Equal((true, false, true), (Murphy.gravity, Level.freezeZonks, Level.freezeEnemies));
		Assert.Equal((1, 19), (Murphy.x, Murphy.y));
		Assert.IsType<Rock>(At(8, 3).movable);
		var frozenAt = electron.gameObject.transform.position;
		Assert.False(electron.gameObject.GetComponentInChildren<Animator>().enabled);
		Wait(30);
		Assert.Equal(frozenAt, electron.gameObject.transform.position);
	}

	// Terminal: the first use blows every yellow disk, later uses do nothing
	[Fact]
	public void TerminalWorksOnce()
	{
		Play(3);
		var terminal = (Terminal)At(8, 1);
		// Before use the terminal accepts Murphy's move and lets no zonk slide off it.
		Assert.True(terminal.CanApplyMove());
		Assert.False(terminal.CanMovableSlide());
		terminal.Interact();
		// The yellow disks at (9, 3) and (1, 4) explode at once.
		Assert.IsType<Explosion>(At(9, 3).movable);
		Assert.IsType<Explosion>(At(1, 4).movable);
		Assert.False(terminal.CanApplyMove());
		Wait(120);
		// Within the 3x3 around (9, 3), the wall at (10, 3) is gone 120 frames later.
		Assert.False(At(10, 3).isWall);
		// A disk placed after the first use survives a second Interact, and no explosion starts.
		var disk = new FloppyLaunchable(Level);
		At(6, 3).Occupy(disk);
		terminal.Interact();
		Assert.Same(disk, At(6, 3).movable);
		Assert.False(Exploding);
	}

	// LevelController.Explode: 3x3, hardware kept, disks and electrons blow in turn, electrons leave infotrons
	[Fact]
	public void ExplosionsBlastChainAndLeaveInfotrons()
	{
		Play(2);
		var hardware = At(4, 2);
		Level.Explode(At(4, 1));
		foreach (var (x, y) in new[] { (4, 1), (3, 1), (5, 1) }) Assert.IsType<Explosion>(At(x, y).movable);
		// (4, 2) lies inside the blast square but is hardware: the same cell object stays, still
		// an indestructible wall.
		Assert.Same(hardware, At(4, 2));
		Kind(hardware, true, false, false, false);
		// (2, 1) lies outside the square around (4, 1), which covers columns 3 to 5, so it is
		// still ground at first.
		Assert.True(At(2, 1).isGround);
		Assert.Same(At(4, 1), At(4, 1).movable.occupiedCells[0]);
		Wait(30);
		// After 30 frames chained blasts reach (2, 1), (6, 1) and (6, 2), each outside the first
		// square, while Murphy at (1, 1) is still active.
		foreach (var (x, y) in new[] { (2, 1), (6, 1), (6, 2) }) Assert.IsType<Explosion>(At(x, y).movable);
		Assert.True(Murphy.isActiveAndEnabled);
		Wait(120);
		Assert.False(Exploding);
		Kind(At(4, 1), false, false, false, true);

		// The blast at (5, 3) reaches the electron at (6, 4). Afterwards infotrons lie on (5, 3),
		// (6, 3), (7, 3) and (6, 4), (4, 3) is empty, and no electron remains among the enemies.
		Level.Explode(At(5, 3));
		Wait(120);
		foreach (var (x, y) in new[] { (5, 3), (6, 3), (7, 3), (6, 4) }) Assert.IsType<Gem>(At(x, y).movable);
		Assert.Null(At(4, 3).movable);
		Assert.True(Level.enemies.All(e => !(e is StarsEnemy)));
	}

	// NormalizeWalls: a double chip broken on one side leaves the other a half, in both directions
	[Fact]
	public void BrokenDoubleChipsLeaveHalves()
	{
		Play(2);
		// The square around (5, 2) covers columns 4 to 6, taking ComboLeft at (6, 2) and leaving
		// (7, 2) a right half. The square around (9, 4) covers rows 3 to 5, taking ComboBottom at
		// (8, 3) and leaving (8, 2) a top half.
		Level.Explode(At(5, 2));
		Level.Explode(At(9, 4));
		Assert.Equal(WallKind.BreakRight, At(7, 2).wallKind);
		Assert.Equal(WallKind.BreakTop, At(8, 2).wallKind);
		Assert.NotNull(At(7, 2).gameObject);
		Play(2);
		// The square around (8, 1) covers columns 7 to 9 and rows 0 to 2, taking (7, 2) and (8,
		// 2). That leaves (6, 2) a left half and (8, 3) a bottom half, both still walls.
		Level.Explode(At(8, 1));
		Assert.Equal(WallKind.BreakLeft, At(6, 2).wallKind);
		Assert.Equal(WallKind.BreakBottom, At(8, 3).wallKind);
		Assert.True(At(6, 2).isWall && At(8, 3).isWall);
	}

	// FloppyDrop: a dropped red disk explodes after its countdown; let go too soon, nothing explodes
	[Fact]
	public void DroppedDiskTicksThenExplodesAndCancelDropsNothing()
	{
		Play(2);
		// Two 20-frame right presses eat both red disks.
		Run("hold right 20", "wait 20", "hold right 20", "wait 20");
		Assert.Equal(2, Level.floppiesConsumed);
		// Space held for 80 frames starts a drop. It is released before ticking, so 200 frames
		// later the drop is gone with no blast, and no disk was spent.
		Run("hold space 80");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FloppyDrop>());
		Run("wait 200");
		Assert.Null(UnityEngine.Object.FindObjectOfType<FloppyDrop>());
		Assert.False(Exploding);
		Assert.Equal(2, Level.floppiesConsumed);

		FloppyDrop drop = null;
		// Holds space one frame at a time, up to 300 frames, until the drop ticks; one disk is
		// then spent.
		for (int i = 0; i < 300 && !(drop?.ticking ?? false); i++)
		{
			Run("hold space 1");
			drop = UnityEngine.Object.FindObjectOfType<FloppyDrop>();
		}
		Assert.Equal(1, Level.floppiesConsumed);
		Run("hold left 20", "wait 20");
		// The countdown is in seconds, turned into frames at 60 per second. With a 2-second
		// countdown, 120 frames: 40 frames of moving left plus 75 waited stop 5 short of it, and 8
		// more pass it by 3.
		var frames = (int)(drop.countdown * 60);
		Wait(frames - 45);
		Assert.False(Exploding);
		Wait(8);
		Assert.IsType<Explosion>(At(5, 1).movable);
		Assert.IsType<Explosion>(At(4, 1).movable);
		Assert.True(Murphy.isActiveAndEnabled);
	}

	/// <summary>
	/// Wins level 1 after the given frames. Setting the level's best time to elapsed / timeOverBest
	/// makes the run timeOverBest times that best, and the return value is the run's own time.
	/// </summary>
	float Win(int frames, float timeOverBest)
	{
		Play(1);
		Wait(frames);
		Level.stats.StopTimer();
		var elapsed = (float)Level.stats.elapsed.TotalSeconds;
		Level.data.bestTime = elapsed / timeOverBest;
		Level.WinGame();
		return elapsed;
	}

	// WinGame: stars by time against the level's best time, the next locked level unlocked, the best time kept when better
	[Fact]
	public void WinningGivesStarsUnlocksAndKeepsTheBestTime()
	{
		// At 1.2 times the best the win gives 2 stars. The saved record takes this run's time, and
		// level 4 is unlocked.
		var first = Win(30, 1.2f);
		var saved = PersistentData.current.levels;
		Assert.Equal(2, Level.stats.stars);
		Assert.Equal((true, 2), (saved[0].finished, saved[0].stars));
		Assert.Equal(first, saved[0].bestTime, 3);
		Assert.Equal(new[] { true, true, true, true }, saved.Select(l => l.unlocked));
		// A run 1.05 times the best earns 3 stars in its stats, but it is slower than the saved
		// time, so the saved time and stars stay.
		Win(60, 1.05f);
		Assert.Equal(3, Level.stats.stars);
		Assert.Equal(first, saved[0].bestTime, 3);
		Assert.Equal(2, saved[0].stars);
		// A faster run replaces the saved time and stars even though it earns only 1 star at 1.5
		// times the best.
		var best = Win(10, 1.5f);
		Assert.Equal(1, Level.stats.stars);
		Assert.Equal((best, 1), (saved[0].bestTime, saved[0].stars));
	}

	// PersistentData: saved through EasySerializer and PlayerPrefs, read back by the next run
	[Fact]
	public void ProgressIsReadBackNextRun()
	{
		// Loading with nothing saved gives the first three levels unlocked.
		var data = PersistentData.Load(4);
		Assert.Equal(new[] { true, true, true, false }, data.levels.Select(l => l.unlocked));
		data.musicEnabled = false;
		data.levels[1].finished = data.levels[3].unlocked = true;
		data.levels[1].bestTime = 12.5f;
		data.levels[1].stars = 2;
		PersistentData.Save();
		NewRun();
		var read = PersistentData.Load(4);
		// The next run reads a new object from storage, with the same values and the sound setting
		// untouched.
		Assert.NotSame(data, read);
		Assert.Equal((false, true), (read.musicEnabled, read.sfxEnabled));
		Assert.Equal(data.levels.Select(l => (l.unlocked, l.finished, l.bestTime, l.stars)), read.levels.Select(l => (l.unlocked, l.finished, l.bestTime, l.stars)));
	}

	// AudioFader: volumes written to the mixer in decibels, fades in unscaled time, AfterFading stopping the music;
	// a level's FadeVolume taking its duration in seconds
	[Fact]
	public void FadersWriteDecibelsAndFade()
	{
		Run("click sfx");
		// Sound off silences both the sfx and the menu channels.
		Assert.Equal(-80, Db("sfxVolume"), 2);
		Assert.Equal(-80, Db("menuVolume"), 2);
		Run("click sfx");
		Assert.Equal(0, Db("sfxVolume"), 2);
		// Twenty frames after music is switched off it reads about -6 dB and still plays; 30
		// frames later it is at -80 dB and stopped.
		Run("click music", "wait 20");
		Assert.Equal(-6, Db("musicVolume"), 0);
		Assert.True(MusicSingleton.Instance.musicAudio.isPlaying);
		Run("wait 30");
		Assert.Equal(-80, Db("musicVolume"), 2);
		Assert.False(MusicSingleton.Instance.musicAudio.isPlaying);
		Play(1);
		// With the game paused the time scale is 0, yet the sfx fade still completes, so fades run
		// in unscaled time.
		Run("click pause", "wait 70");
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(-80, Db("sfxVolume"), 2);
		Run("click resume", "wait 70");
		Assert.Equal(0, Db("sfxVolume"), 2);
		var audio = Level.gameObject.AddComponent<AudioSource>();
		audio.Play();
		// A half-second fade: after 24 frames, 0.4 s, the volume is between 0.1 and 0.5; after 44
		// frames it is 0 and the source has stopped.
		Level.FadeVolume(audio, 0, .5f);
		Run("wait 24");
		Assert.InRange(audio.volume, .1f, .5f);
		Run("wait 20");
		Assert.Equal(0, audio.volume);
		Assert.False(audio.isPlaying);
	}

	/// <summary>
	/// Returns as text whether the lines meet, whether the segments meet, the meeting point and the
	/// nearest point on each segment.
	/// </summary>
	static string Meet(float ax, float ay, float bx, float by, float cx, float cy, float dx, float dy)
	{
		PolygonOffset.FindIntersection(new Vector2(ax, ay), new Vector2(bx, by), new Vector2(cx, cy), new Vector2(dx, dy), out var lines, out var segments, out var at, out var near1, out var near2);
		return string.Join(" ", lines, segments, Point(at), Point(near1), Point(near2));
	}
	/// <summary>
	/// Up to three decimals with invariant culture, so 1 prints as 1 and NaN as NaN.
	/// </summary>
	static string Point(Vector2 v) => FormattableString.Invariant($"{v.x:0.###},{v.y:0.###}");

	// PolygonOffset.FindIntersection: crossing segments, lines meeting beyond either segment, parallel lines
	[Fact]
	public void IntersectionsOfSegments()
	{
		// Crossing diagonals meet at (1, 1). A vertical segment ending above the first one meets
		// its line at (2, 0), with its nearest point at its own end (2, 1). Two segments short of
		// each other's lines give ends (1, 0) and (3, 0). Parallel lines give NaN everywhere.
		Assert.Equal("True True 1,1 1,1 1,1", Meet(0, 0, 2, 2, 0, 2, 2, 0));
		Assert.Equal("True False 2,0 2,0 2,1", Meet(0, 0, 4, 0, 2, 1, 2, 3));
		Assert.Equal("True False 3,0 1,0 3,0", Meet(0, 0, 1, 0, 3, -1, 3, 1));
		Assert.Equal("False False NaN,NaN NaN,NaN NaN,NaN", Meet(0, 0, 1, 0, 0, 1, 1, 1));
	}

	// EndingController: the win dialog's Next, Restart and Menu
	[Fact]
	public void WinDialogButtonsLeadOn()
	{
		Win(30, 1.2f);
		Wait(170);
		Assert.Equal(2, Screen.Count(l => l.StartsWith("image WinStar")));
		Run("click next");
		// Next sets the menu's scroll direction at once, before the scene changes.
		Assert.Equal(1, MenuController.scheduleLevelScrollDir);
		Wait(150);
		Assert.Equal("scene Menu", Screen[0]);
		Assert.Contains("text LevelNumber: 002", Screen);

		Win(30, 1.2f);
		var level = Level;
		// After Restart a new LevelController is built, so the cell dug here is ground again.
		At(2, 1).Dig(R, 0, false);
		Wait(170);
		Run("click restart", "wait 90");
		Assert.NotSame(level, Level);
		Assert.True(At(2, 1).isGround);
		Assert.Equal("scene Scene", Screen[0]);

		Win(30, 1.2f);
		Wait(170);
		// Menu returns to the menu on level 1, the level just won.
		Run("click menu", "wait 90");
		Assert.Equal("scene Menu", Screen[0]);
		Assert.Contains("text LevelNumber: 001", Screen);
	}
}
