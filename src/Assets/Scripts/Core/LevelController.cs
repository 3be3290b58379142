/*
 * Runs one level scene: it owns the cell grid, drives falling objects and enemies each frame, and
 * turns collection, explosions, winning and dying into GUI, audio, save and scene changes. Start
 * wires up the GUI and fader, freezes time after one frame and resumes it when the fade-in ends,
 * and launches endless coroutines for exit lights, rock glow and sparks. Update runs only while no
 * fade is running and time is not frozen; it applies gravity to a snapshot of fallingMovables,
 * steps live enemies, and refreshes audio priority for one column every second frame. Explode
 * edits cells in place and then calls NormalizeWalls to re-pair wall halves across the whole grid.
 */
using EZCameraShake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelController : MonoBehaviour
{
	public float gridSpacing = 1.0f;
	public LevelData data;
	/// <summary>
	/// Indexed [x, y]; GetAbsolutePosition maps y straight to world y, so y + 1 is the cell above.
	/// </summary>
	public Cell[,] grid;
	public int width;
	public int height;
	public Player player;
	public Enemy[] enemies;
	public HashSet<Movable> fallingMovables = new HashSet<Movable>();
	public float maxVelocity;
	public SharedPrefabs prefabs;
	public float maxMoveStep;
	/// <summary>
	/// Number of gems to consume before UpdateExits opens the exits; the GUI counts down from it.
	/// </summary>
	public int infotronsNeeded = 5;
	public int infotronsConsumed = 0;
	public int floppiesConsumed = 0;
	public bool canExit;
	public LevelStats stats = new LevelStats();
	GuiController guiController;
	FadingController fading;
	bool isFading;
	public int levelCount;
	public bool isMobile;
	public bool isTV;
	public bool isLimitedLight;
	public int activeLedLights;
	public float lastImpactTime;
	public float lastExplosionTime;
	public bool freezeEnemies;
	public bool freezeZonks;
	public bool hasHint;
	/// <summary>
	/// Column that OptimizeDynamicAudioPriority refreshes next, plus a frame counter that lets it
	/// run only every second frame.
	/// </summary>
	int _audioPriorityCurrentX;
	int _audioPriorityFrame;

	public Cell this[int x, int y]
	{
		get { return grid[x, y]; }
	}

	/// <summary>
	/// Maps grid to world with z = 0; e.g. with spacing 1.0, cell (3, 2) maps to (3, 2, 0).
	/// </summary>
	public Vector3 GetAbsolutePosition(int gridX, int gridY)
	{
		return new Vector3(gridX * gridSpacing, gridY * gridSpacing, 0);
	}

	/// <summary>
	/// Uses the same conditions that set isLimitedLight in Awake: the WebGL player or a quality
	/// level below 2.
	/// </summary>
	public static bool DisabledBlur()
	{
		if (Application.platform == RuntimePlatform.WebGLPlayer) return true;
		if (QualitySettings.GetQualityLevel() < 2) return true;
		return false;
	}

	private void Awake()
	{
		// isMobile is forced on and isTV off, so the pause button stays visible and hints take the
		// mobile branch unless these public fields are changed later.
		isMobile = true;
		isTV = false;
		if (Application.platform == RuntimePlatform.WebGLPlayer)
			isLimitedLight = true;
		if (QualitySettings.GetQualityLevel() < 2)
			isLimitedLight = true;
	}

	void Start()
	{
		Cursor.visible = false;
		guiController = FindObjectOfType<GuiController>();
		fading = FindObjectOfType<FadingController>();
		// Keeps a movement step just under one cell, e.g. 0.9 with spacing 1.0.
		maxMoveStep = gridSpacing * 0.9f;
		player.cameraController.ResetPosition();
		StartCoroutine(UpdateExits());
		StartCoroutine(UpdateZonkEmission());
		StartCoroutine(SpawnSparks());
		guiController.Init(this, infotronsNeeded, 0);
		if (isTV || !isMobile)
			guiController.pauseButtonGameObject.SetActive(false);
		// The GUI ignores taps until the fade-in callback re-enables its raycaster.
		var ray = guiController.gameObject.GetComponent<GraphicRaycaster>();
		ray.enabled = false;
		isFading = true;
		// Lets one frame run at normal speed, then holds time at zero until the fade-in callback
		// sets it back to 1.
		StartCoroutine(StopTimeNextFrame());
		fading.FadeIn(() =>
		{
			isFading = false;
			Time.timeScale = 1;
			ray.enabled = true;
		}, true);
		stats.StartTimer();
		// Snaps effects volume to silence, then fades it up over one second to the player's
		// setting.
		FadeSfxVolume(0, true);
		FadeSfxVolume(1);
		AdjustDynamicAudioPriorityForAll();
	}

	IEnumerator HideAll()
	{  // disabling lighting is expensive
		yield return new WaitForSeconds(1.0f);
		gameObject.SetActive(false);
		player.gameObject.SetActive(false);
		guiController.gameObject.SetActive(false);
	}

	IEnumerator StopTimeNextFrame()
	{
		Time.timeScale = 1;
		yield return null;
		Time.timeScale = 0;
	}

	void Update()
	{
		// No input or simulation while a fade runs.
		if (isFading) return;
		if (Input.GetKeyDown(KeyCode.JoystickButton0))
			ExitToMenu();
		var cancelKey = Input.GetAxisRaw("Cancel");
		if (cancelKey != 0)
			guiController.PauseKeyDown();
		// When paused, the cancel key is still read above so it reaches the GUI, but nothing
		// moves.
		if (Time.timeScale == 0) return;

		// Works on a snapshot because a HashSet cannot be changed while it is being enumerated;
		// CanOccupyByFalling decides each step of the fall for that movable.
		var fallingMovablesCopy = fallingMovables.ToArray();
		for (int i = 0; i < fallingMovablesCopy.Length; i++)
			fallingMovablesCopy[i].ApplyGravity(c => CanOccupyByFalling(c, fallingMovablesCopy[i]));

		// Enemies are stepped here rather than by Unity; destroyed ones are skipped, and the array
		// is rebuilt without them only when at least one was found.
		if (!freezeEnemies)
		{
			var needCleanupEnemies = false;
			for (int i = 0; i < enemies.Length; i++)
			{
				var enemy = enemies[i];
				if (enemy.destroyed)
					needCleanupEnemies = true;
				else
					enemy.Update();
			}
			if (needCleanupEnemies)
				enemies = enemies.Where(x => !x.destroyed).ToArray();
		}

		OptimizeDynamicAudioPriority();
	}

	/// <summary>
	/// Pauses or resumes each live enemy's first Animator, all of its particle systems including
	/// children, and its first AudioSource; whether Update steps enemies depends on freezeEnemies,
	/// not on this method.
	/// </summary>
	public void SetActiveEnemies(bool active)
	{
		for (int i = 0; i < enemies.Length; i++)
		{
			var enemy = enemies[i];
			if (enemy.destroyed) continue;
			var animator = enemy.gameObject.GetComponentInChildren<Animator>();
			if (animator)
				animator.enabled = active;
			var particles = enemy.gameObject.GetComponentsInChildren<ParticleSystem>();
			for (int j = 0; j < particles.Length; j++)
			{
				if (active)
					particles[j].Play(true);
				else
					particles[j].Pause(true);
			}
			var audio = enemy.gameObject.GetComponentInChildren<AudioSource>();
			if (audio)
			{
				if (active)
					audio.UnPause();
				else
					audio.Pause();
			}
		}
	}

	/// <summary>
	/// Waits 0.2 s, then loops forever: once enough gems are consumed it opens every exit one time,
	/// and from then on it pulses the exit lights along the player's exitLightCurve.
	/// </summary>
	IEnumerator UpdateExits()
	{
		yield return new WaitForSeconds(0.2f);

		var curve = player.exitLightCurve;
		var exitOpen = false;
		Light[] lights = null;
		var needRebuild = true;
		var time = 0f;
		// The pulse period is the time of the curve's last key.
		var duration = curve.keys[curve.keys.Length - 1].time;
		var timeStart = Time.time;
		while (true)
		{
			if (!exitOpen && infotronsConsumed >= infotronsNeeded)
			{
				exitOpen = true;
				canExit = true;
				for (int x = 0; x < width; x++)
					for (int y = 0; y < height; y++)
						if (grid[x, y].gadget == Gadget.Exit)
						{
							var pos = grid[x, y].gameObject.transform.position;
							// Swaps each exit's object for the exitReveal prefab at the same
							// position.
							Destroy(grid[x, y].gameObject);
							grid[x, y].gameObject = Instantiate(prefabs.exitReveal, this.gameObject.transform);
							grid[x, y].gameObject.transform.position = pos;
						}
				// timeStart is taken in the same frame as the first check, so a level that is
				// already open at that moment unlocks silently, while a later opening plays the
				// unlock clip.
				if (timeStart < Time.time)
					player.topAudio.PlayOneShot(prefabs.unlockClip);
				lights = GetExitLights();
				// In limited-light mode the exit lights are removed instead of animated.
				if (isLimitedLight)
				{
					for (int i = 0; i < lights.Length; i++)
						Destroy(lights[i].gameObject);
				}
			}
			if (exitOpen)
			{
				if (needRebuild)
				{
					lights = GetExitLights();
					needRebuild = false;
				}
				// The pulse runs at double speed and wraps; e.g. duration 1.0 and time 2.3 give
				// 2.3 − 2 × 1.0 = 0.3.
				time += Time.deltaTime * 2;
				if (time > duration)
					time = time - (int)(time / duration) * duration;
				for (int i = 0; i < lights.Length; i++)
				{
					var light = lights[i];
					if (light)
						light.intensity = curve.Evaluate(time);
					else
						needRebuild = true;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Every 0–0.3 s picks a random cell near the player and starts a one-off glow on it if it
	/// holds a Rock.
	/// </summary>
	IEnumerator UpdateZonkEmission()
	{
		yield return new WaitForSeconds(1.0f);
		const int dist = 8;
		while (true)
		{
			// Integer Random.Range excludes its maximum, so the span is player.x − 8 to player.x +
			// 7; e.g. a player at x = 5 gives −3..12, and off-grid picks are skipped.
			var x = UnityEngine.Random.Range(player.x - dist, player.x + dist);
			var y = UnityEngine.Random.Range(player.y - dist, player.y + dist);
			if (x >= 0 && x < width && y >= 0 && y < height && grid[x, y].movable is Rock)
				StartCoroutine(UpdateZonkEmission(grid[x, y].movable));
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.3f));
		}
	}

	IEnumerator UpdateZonkEmission(Movable movable)
	{
		var obj = movable.gameObject;
		// Renderer.material returns this renderer's own material instance, so the glow changes
		// only this rock.
		var mat = obj.GetChild().GetChild().GetComponent<MeshRenderer>().material;
		var grad = player.zonkEmission;
		const string colorName = "_EmissionColor";
		var propID = Shader.PropertyToID(colorName);
		// A non-black emission means a glow is already running on this rock, so no second one
		// starts.
		if (mat.GetColor(propID) != Color.black)
			yield break;
		mat.EnableKeyword("_EMISSION");
		// t rises by three per second, so the gradient plays in about a third of a second and is
		// cut short if the rock is destroyed.
		for (float t = 0; t < 1.0f; t += Time.deltaTime * 3)
		{
			if (movable.destroyed)
				break;
			mat.SetColor(propID, grad.Evaluate(t));
			yield return null;
		}
		// Always ends at black with emission off, which lets a later glow start on the same rock.
		mat.SetColor(propID, Color.black);
		mat.DisableKeyword("_EMISSION");
	}

	/// <summary>
	/// Every 0.5–1.5 s spawns a sparks effect at z = 0.8 on a random free cell within 10 cells of
	/// the player (upper bound exclusive) and removes it after 5 s.
	/// </summary>
	IEnumerator SpawnSparks()
	{
		const int dist = 10;
		while (true)
		{
			var x = UnityEngine.Random.Range(player.x - dist, player.x + dist);
			var y = UnityEngine.Random.Range(player.y - dist, player.y + dist);
			if (x >= 0 && x < width && y >= 0 && y < height)
			{
				var cell = grid[x, y];
				if (cell.CanBeOccupied(false, false))
				{
					var sparks = Instantiate(prefabs.sparks, transform);
					var pos = cell.GetAbsolutePosition();
					pos.z = 0.8f;
					sparks.transform.position = pos;
					Destroy(sparks, 5.0f);
				}
			}
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f));
		}
	}

	/// <summary>
	/// Collects the first Light under each exit cell's object; exits without one are skipped.
	/// </summary>
	Light[] GetExitLights()
	{
		var list = new List<Light>();
		for (int x = 0; x < width; x++)
			for (int y = 0; y < height; y++)
				if (grid[x, y].gadget == Gadget.Exit)
				{
					var light = grid[x, y].gameObject.GetComponentInChildren<Light>();
					if (light)
						list.Add(light);
				}
		return list.ToArray();
	}

	/// <summary>
	/// Gravity callback that returns whether the falling movable may enter cell, the cell below it;
	/// when it returns false it has also stopped or landed the movable.
	/// </summary>
	bool CanOccupyByFalling(Cell cell, Movable movable)
	{
		// If the player is collecting by look from the movable's current cell (the one above
		// cell), the movable is snapped there and, when the collection succeeds, stops falling
		// instead of moving on.
		if (movable is ICollectableByLook)
		{
			var collectedCell = player.GetCollectedCellByLook();
			if (collectedCell == this[cell.x, cell.y + 1])
			{
				movable.gameObject.transform.position = GetAbsolutePosition(cell.x, cell.y + 1);
				if (player.CollectByLook())
				{
					movable.StopFalling();
					return false;
				}
			}
		}
		// Entry is allowed when the cell already holds this movable, holds the player's
		// placeholder, or is free; otherwise the movable snaps back to the cell above and lands.
		if (cell.movable == movable)
			return true;
		if (cell.movable is PlayerPlaceholder)
			return true;
		if (cell.CanBeOccupied(false, false))
			return true;
		movable.gameObject.transform.position = GetAbsolutePosition(cell.x, cell.y + 1);
		movable.Land();
		return false;
	}

	/// <summary>
	/// The 3x3 neighbourhood: the centre first, then the cell above, the two sides, the upper
	/// corners and finally the row below.
	/// </summary>
	readonly static int[][] explosionOrder = new int[][] {
		new int[] {  0,  0},
		new int[] {  0, +1},
		new int[] { -1,  0},
		new int[] { +1,  0},
		new int[] { -1, +1},
		new int[] { +1, +1},
		new int[] {  0, -1},
		new int[] { -1, -1},
		new int[] { +1, -1},
	};

	/// <summary>
	/// Creates an explosion on each in-bounds cell of the 3x3 area that is destructible, ground or
	/// empty, shakes the camera by the player's distance, re-pairs walls, then jolts nearby ground
	/// and attached objects.
	/// </summary>
	public void Explode(Cell cell, bool produceGems = false)
	{
		var camera = player.cameraController;
		var origin = new Vector2(player.x, player.y);
		var effectOrigin = new Vector2(cell.x, cell.y);
		for (int i = 0; i < explosionOrder.Length; i++)
		{
			var x = cell.x + explosionOrder[i][0];
			var y = cell.y + explosionOrder[i][1];
			if (x < 0 || y < 0 || x >= width || y >= height) continue;
			var target = grid[x, y];
			// A solid, indestructible cell blocks only its own offset; the other offsets are still
			// tried.
			if (!target.isDestructible && !target.isGround && !target.isEmpty) continue;
			var isOrigin = target.x == cell.x && target.y == cell.y;
			var explosion = Explosion.Create(target, isOrigin, produceGems);
			if (isOrigin)
			{
				var shakeRadius = 20.0f;
				// Camera shake falls off linearly to zero at 20 cells; e.g. 5 cells from the
				// player gives 1 − 5/20 = 0.75.
				var shakeDistance = 1f - Mathf.Min(shakeRadius, Vector2.Distance(origin, new Vector2(x, y))) / shakeRadius;
				camera.Shake(shakeDistance);
			}
			if (explosion != null)
				explosion.EnableAudio(isOrigin);
		}

		// Re-pairs wall halves over the whole grid after the blast has changed cells.
		NormalizeWalls();

		// Within 3 cells, ground and cells whose movable is IHasParent get a local shake at half
		// the falloff strength; e.g. distance 1 gives (1 − 1/3) × 0.5 ≈ 0.33, and distance 3 or
		// more gives 0.
		for (int x = cell.x - 3; x <= cell.x + 3; x++)
		{
			for (int y = cell.y - 3; y <= cell.y + 3; y++)
			{
				if (x < 0 || y < 0 || x >= width || y >= height) continue;
				var target = grid[x, y];
				if (!target.isGround && !(target.movable is IHasParent))
					continue;
				var shakeRadius = 3.0f;
				var shakeDistance = 1f - Mathf.Min(shakeRadius, Vector2.Distance(effectOrigin, new Vector2(x, y))) / shakeRadius;
				var shakeInstance = new EZCameraShake.ShakeInstance(shakeDistance * 0.5f, 5, 0, 1);
				shakeInstance.PositionInfluence = Vector3.one;
				shakeInstance.RotationInfluence = Vector3.one * 90;
				target.Shake(shakeInstance);
			}
		}
	}

	/// <summary>
	/// Scans every cell: matching adjacent break-wall halves are merged into one shared doubleWall
	/// object, combo halves whose partner no longer matches revert to break halves, and any wall
	/// left without an object gets its single-half prefab.
	/// </summary>
	public void NormalizeWalls()
	{
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				var cell = this[x, y];
				if (x < width - 1)
				{
					var another = this[x + 1, y];
					// BreakLeft at x next to BreakRight at x + 1 becomes ComboLeft/ComboRight;
					// both cells point to the same new object, aligned through the left cell.
					if (cell.isWall && cell.wallKind == WallKind.BreakLeft && another.isWall && another.wallKind == WallKind.BreakRight)
					{
						cell.wallKind = WallKind.ComboLeft;
						another.wallKind = WallKind.ComboRight;
						if (cell.gameObject) Destroy(cell.gameObject);
						if (another.gameObject) Destroy(another.gameObject);
						cell.gameObject = Instantiate(prefabs.doubleWall, transform);
						another.gameObject = cell.gameObject;
						cell.AlignToGrid();
					}
					// A ComboLeft whose right neighbour is no longer ComboRight drops back to
					// BreakLeft; destroying its object also removes the object the partner shared.
					if (cell.isWall && cell.wallKind == WallKind.ComboLeft)
						if (!another.isWall || another.wallKind != WallKind.ComboRight)
						{
							cell.wallKind = WallKind.BreakLeft;
							if (cell.gameObject) Destroy(cell.gameObject);
							cell.gameObject = null;
						}
				}

				if (y > 0)
				{
					var another = this[x, y - 1];
					// Vertical pairing: BreakTop here with BreakBottom in the cell below (y − 1)
					// becomes ComboTop/ComboBottom, using the same prefab rotated by −90°.
					if (cell.isWall && cell.wallKind == WallKind.BreakTop && another.isWall && another.wallKind == WallKind.BreakBottom)
					{
						cell.wallKind = WallKind.ComboTop;
						another.wallKind = WallKind.ComboBottom;
						if (cell.gameObject) Destroy(cell.gameObject);
						if (another.gameObject) Destroy(another.gameObject);
						cell.gameObject = Instantiate(prefabs.doubleWall, transform);
						cell.gameObject.transform.localEulerAngles = new Vector3(0, 0, -90);
						another.gameObject = cell.gameObject;
						cell.AlignToGrid();
					}
					if (cell.isWall && cell.wallKind == WallKind.ComboTop)
						if (!another.isWall || another.wallKind != WallKind.ComboBottom)
						{
							cell.wallKind = WallKind.BreakTop;
							if (cell.gameObject) Destroy(cell.gameObject);
							cell.gameObject = null;
						}
				}

				// Right and bottom halves are checked from their own cell, so either side of a
				// broken pair reverts when the scan reaches it.
				if (x > 0)
				{
					var another = this[x - 1, y];
					if (cell.isWall && cell.wallKind == WallKind.ComboRight)
						if (!another.isWall || another.wallKind != WallKind.ComboLeft)
						{
							cell.wallKind = WallKind.BreakRight;
							if (cell.gameObject) Destroy(cell.gameObject);
							cell.gameObject = null;
						}
				}
				if (y < height - 1)
				{
					var another = this[x, y + 1];
					if (cell.isWall && cell.wallKind == WallKind.ComboBottom)
						if (!another.isWall || another.wallKind != WallKind.ComboTop)
						{
							cell.wallKind = WallKind.BreakBottom;
							if (cell.gameObject) Destroy(cell.gameObject);
							cell.gameObject = null;
						}
				}

				// Walls left without an object get a single-half prefab: A for right and bottom
				// halves, B for left and top halves, rotated for the vertical ones.
				if (cell.isWall && cell.gameObject == null)
				{
					if (cell.wallKind == WallKind.BreakLeft)
					{
						cell.gameObject = Instantiate(prefabs.breakWallB, transform);
						cell.AlignToGrid();
					}
					if (cell.wallKind == WallKind.BreakRight)
					{
						cell.gameObject = Instantiate(prefabs.breakWallA, transform);
						cell.AlignToGrid();
					}
					if (cell.wallKind == WallKind.BreakTop)
					{
						cell.gameObject = Instantiate(prefabs.breakWallB, transform);
						cell.gameObject.transform.localEulerAngles = new Vector3(0, 0, -90);
						cell.AlignToGrid();
					}
					if (cell.wallKind == WallKind.BreakBottom)
					{
						cell.gameObject = Instantiate(prefabs.breakWallA, transform);
						cell.gameObject.transform.localEulerAngles = new Vector3(0, 0, -90);
						cell.AlignToGrid();
					}
				}
			}
		}
	}

	public void ConsumedGem(Gem obj)
	{
		stats.infotrons++;
		infotronsConsumed++;
		// The GUI shows the gems still needed, never below zero; e.g. 5 needed and 7 consumed
		// shows 0.
		guiController.infotrons = Mathf.Max(0, infotronsNeeded - infotronsConsumed);
	}

	public void ConsumedFloppy(FloppyConsumable obj)
	{
		stats.floppies++;
		floppiesConsumed++;
		guiController.floppies = floppiesConsumed;
	}

	public void FloppyDropped()
	{
		floppiesConsumed--;
		guiController.floppies = floppiesConsumed;
	}

	public void ShowFloppyCount()
	{
		guiController.SetFloppyVisible(true);
	}

	/// <summary>
	/// Freezes time and input, then reloads the active scene by build index once the fade-out
	/// finishes.
	/// </summary>
	public void RestartLevel()
	{
		Time.timeScale = 0;
		isFading = true;
		fading.FadeOut(() =>
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		});
	}

	public void WinGame()
	{
		stats.StopTimer();
		// Stars compare elapsed time with the level's reference time: within 110 % gives 3, within
		// 130 % gives 2, otherwise 1; e.g. with a reference of 100 s, 108 s gives 3, 125 s gives 2
		// and 140 s gives 1.
		if (stats.elapsed.TotalSeconds <= data.bestTime * 1.1f)
			stats.stars = 3;
		else if (stats.elapsed.TotalSeconds <= data.bestTime * 1.3f)
			stats.stars = 2;
		else
			stats.stars = 1;
		var persist = PersistentData.Load(levelCount).levels[GameController.currentLevel];
		// A first completion records time and stars and unlocks the first still-locked level in
		// index order; later wins update time and stars only when they are faster.
		if (!persist.finished)
		{
			persist.bestTime = (float)stats.elapsed.TotalSeconds;
			persist.finished = true;
			persist.stars = stats.stars;
			// unlock next non-unlocked level
			var data = PersistentData.current.levels;
			for (int i = 0; i < levelCount; i++)
				if (!data[i].unlocked)
				{
					data[i].unlocked = true;
					break;
				}
		}
		else if (persist.bestTime > stats.elapsed.TotalSeconds)
		{
			persist.bestTime = (float)stats.elapsed.TotalSeconds;
			persist.stars = stats.stars;
		}
		PersistentData.Save();
		guiController.ShowWinMessage();
	}

	public void GameOver()
	{
		stats.StopTimer();
		guiController.ShowGameOver();
	}

	public void ExitToMenu()
	{
		Time.timeScale = 0;
		isFading = true;
		// Freezes time and input, then after the fade-out sets the menu's selected level to
		// GameController.currentLevel + 1 and loads the Menu scene.
		fading.FadeOut(() =>
		{
			MenuController.selectedLevel = GameController.currentLevel + 1;
			SceneManager.LoadScene("Menu");
		});
	}

	/// <summary>
	/// Runs Utils.FadeVolume as a coroutine on this controller, so it stops if this object is
	/// deactivated or destroyed.
	/// </summary>
	public void FadeVolume(AudioSource audioSource, float targetLevel, float duration)
	{
		StartCoroutine(Utils.FadeVolume(audioSource, targetLevel, duration));
	}

	/// <summary>
	/// The target never exceeds the player's effects setting; e.g. a setting of 0.6 with volume 1
	/// gives 0.6. With hard the volume is set at once; otherwise the fader moves to it over 1.0.
	/// </summary>
	public void FadeSfxVolume(float volume, bool hard = false)
	{
		if (hard)
		{
			MusicSingleton.Instance.sfxFader.targetVolume = Mathf.Min(GameController.sfxVolume, volume);
			MusicSingleton.Instance.sfxFader.volume = MusicSingleton.Instance.sfxFader.targetVolume;
		}
		else
		{
			MusicSingleton.Instance.sfxFader.targetVolume = Mathf.Min(GameController.sfxVolume, volume);
			StartCoroutine(MusicSingleton.Instance.sfxFader.Fade(1.0f));
		}
	}

	/// <summary>
	/// Asks every movable that implements ICanFall to try to fall, scanning columns left to right
	/// and each column from y = 0 upward.
	/// </summary>
	public void TryFallAllMovables()
	{
		for (int x = 0; x < width; x++)
			for (int y = 0; y < height; y++)
			{
				var cell = grid[x, y];
				if (cell.movable is ICanFall)
					cell.movable.TryFall();
			}
	}

	/// <summary>
	/// Full-grid pass used at Start; after that Update refreshes one column at a time.
	/// </summary>
	public void AdjustDynamicAudioPriorityForAll()
	{
		for (int x = 0; x < width; x++)
			for (int y = 0; y < height; y++)
				grid[x, y].AdjustDynamicAudioPriority();
	}

	/// <summary>
	/// Refreshes one column every second frame, so with width 20 the whole grid is covered every 40
	/// frames; the column advances before use, so a sweep starts at column 1 and wraps at width.
	/// </summary>
	void OptimizeDynamicAudioPriority()
	{
		_audioPriorityFrame++;
		if (_audioPriorityFrame == 2) _audioPriorityFrame = 0; else return;  // adjust every N frames

		_audioPriorityCurrentX++;
		if (_audioPriorityCurrentX == width) _audioPriorityCurrentX = 0;

		for (int y = 0; y < height; y++)
			grid[_audioPriorityCurrentX, y].AdjustDynamicAudioPriority();
	}

	/// <summary>
	/// Shows the level's hint at most once because hasHint is cleared on the first call; a Swipe
	/// hint gives text only on mobile or TV, and hint types not listed give none.
	/// </summary>
	public void ShowHint()
	{
		if (hasHint) hasHint = false; else return;
		string text = null;
		switch (data.hint.hintType)
		{
			case HintType.Swipe:
				if (isMobile || isTV)
					text = "Swipe to move";
				break;
			case HintType.CollectByLook:
				if (isTV)
					text = "Hold Press and Swipe Down";
				else if (isMobile)
					text = "Double Tap and Swipe Down";
				else
					text = "Hold Space and Go Down";
				break;
			case HintType.FloppyDrop:
				if (isTV)
					text = "Press and Hold";
				else if (isMobile)
					text = "Double Tap and Hold";
				else
					text = "Hold Space key";
				break;
		}
		if (text != null)
			guiController.ShowHint(text);
	}
}
