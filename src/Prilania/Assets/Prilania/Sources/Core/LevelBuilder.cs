/*
 * Turns a level image into the level's cell grid and scene objects. Each pixel's colour is matched
 * against the colours here to choose the cell kind, its wall, ground, gadget or movable, and the
 * player's start. Gravity ports and workarounds from the level data are then applied to their
 * cells. Build runs the steps in this order: bind prefabs, load the grid, instantiate objects for
 * cells and movables, generate background meshes, and, one frame later, let movables fall.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[CreateAssetMenu]
public class LevelBuilder : ScriptableObject {
	public SharedPrefabs prefabs;

	[Space] public LevelData[] levels;

	public Color32 wallColor = Color.gray;
	public Color32 emptyColor = Color.black;
	public Color32 groundColor = Color.green;
	public Color32 borderColor = Color.white;
	public Color32 gemColor = Color.blue;
	public Color32 rockColor = Color.magenta;
	public Color32 playerColor = Color.red;

	public Color32 barrierColor = new Color32(163, 163, 0, 255);
	public Color32 scissorsColor = new Color32(128, 64, 0, 255);
	public Color32 starEnemyColor = new Color32(128, 64, 255, 255);
	public Color32 bugColor = new Color32(0, 255, 255, 255);
	public Color32 redLedColor = new Color32(255, 192, 192, 255);
	public Color32 greenLedColor = new Color32(192, 255, 192, 255);
	public Color32 blueLedColor = new Color32(192, 192, 255, 255);
	public Color32 floppyConsumableColor = new Color32(0, 128, 255, 255);
	public Color32 floppyLaunchableColor = new Color32(128, 128, 255, 255);
	public Color32 floppyPushableColor = new Color32(255, 128, 255, 255);
	public Color32 terminalColor = new Color32(192, 192, 192, 255);
	public Color32 exitColor = new Color32(244, 148, 68, 255);

	/// <summary>
	/// NonSerialized keeps these tables out of the asset, so the values written here are the ones
	/// used. teleportColors[i] pairs with teleportFlags[i], so both arrays must keep the same
	/// length and order.
	/// </summary>
	[System.NonSerialized]
	public Color32[] teleportColors = new Color32[] {
		new Color32(255, 224,   0, 255),
		new Color32(255, 224,  90, 255),
		new Color32(255, 224, 180, 255),
		new Color32(255, 224, 255, 255),
		new Color32(255, 192,   0, 255),
		new Color32(255, 192, 128, 255),
		new Color32(255, 192, 255, 255),
	};

	/// <summary>
	/// wallComboColors[i] pairs with wallKindMap[i]. A matching pixel becomes a destructible wall
	/// of that kind.
	/// </summary>
	[System.NonSerialized]
	public Color32[] wallComboColors = new Color32[] {
		new Color32( 64,  96,   0, 255),
		new Color32(128,  96,   0, 255),
		new Color32( 64,  96,  90, 255),
		new Color32(128,  96,  90, 255),
	};

	[System.NonSerialized]
	public WallKind[] wallKindMap = new WallKind[] {
		WallKind.BreakRight,
		WallKind.BreakLeft,
		WallKind.BreakBottom,
		WallKind.BreakTop,
	};

	/// <summary>
	/// gadgetstColors[i] pairs with gadgetMap[i]. A matching pixel becomes a wall carrying that
	/// gadget.
	/// </summary>
	[System.NonSerialized]
	public Color32[] gadgetstColors = new Color32[] {
		new Color32(128, 128,  16, 255),
		new Color32(128, 128,  32, 255),
		new Color32(128, 128,  64, 255),
		new Color32(128, 128, 128, 255),
		new Color32(128, 128, 160, 255),
		new Color32(128, 128, 192, 255),
	};

	[System.NonSerialized]
	public Gadget[] gadgetMap = new Gadget[] {
		Gadget.Capacitor1,
		Gadget.Capacitor2,
		Gadget.Capacitor3,
		Gadget.Resistor1,
		Gadget.Resistor2,
		Gadget.Resistor3,
	};

	[System.NonSerialized]
	private int[] teleportFlags = new int[] {
		1,
		2,
		4,
		8,
		5,
		15,
		10,
	};


	public void Build(LevelController level) {
		// The error is only logged; the following steps still run.
		if (level.data == null) Debug.LogError("level.data is null !");
		BindPrefabs(level);
		LoadWorld(level);
		CreateGameObjects(level);
		InitBackground(level);
		// The fall coroutine runs on the level component, so it belongs to that level's lifetime.
		level.StartCoroutine(FallMovables(level));
		level.player.AfterLevelBuild();
	}

	private void BindPrefabs(LevelController level) {
		level.prefabs = prefabs;
	}

	private void LoadWorld(LevelController level) {
		// The texture's width and height become the grid size.
		Texture2D tex = Resources.Load<Texture2D>(level.data.resourcePath);
		level.width = tex.width;
		level.height = tex.height;
		level.grid = new Cell[tex.width, tex.height];
		var pixels = tex.GetPixels32();
		for (int x = 0; x < tex.width; x++) {
			for (int y = 0; y < tex.height; y++) {
				// GetPixels32 returns rows from bottom to top, so y = 0 is the image's bottom row.
				// For example, with width 40, cell (3,2) reads index 2*40+3 = 83.
				Color32 pixel = pixels[y * tex.width + x];
				Cell cell = null;
				// The matching index picks the teleport's flags from the parallel teleportFlags
				// table.
				for (int i = 0; i < teleportColors.Length; i++) {
					if (pixel.Equals(teleportColors[i])) {
						cell = new Teleport(teleportFlags[i]);
						break;
					}
				}
				// The Terminal's wall and gadget are set further down through the `cell is
				// Terminal` branch.
				if (pixel.Equals(terminalColor)) cell = new Terminal();
				if (cell == null) cell = new Cell();

				level.grid[x, y] = cell;
				cell.x = x; cell.y = y;
				cell.level = level;
				// These loops only set flags. The if-else chain below still runs, and a pixel that
				// matches none of its colours falls to the final else, which keeps it a wall.
				for (int i = 0; i < wallComboColors.Length; i++) {
					if (pixel.Equals(wallComboColors[i])) {
						cell.isWall = true;
						cell.isDestructible = true;
						cell.wallKind = wallKindMap[i];
						break;
					}
				}
				for (int i = 0; i < gadgetstColors.Length; i++) {
					if (pixel.Equals(gadgetstColors[i])) {
						cell.isWall = true;
						cell.gadget = gadgetMap[i];
						break;
					}
				}
				// The first matching colour wins. An unmatched pixel ends as a non-destructible
				// wall, which CreateGameObjects draws as a border.
				if (pixel.Equals(wallColor)) {
					cell.isWall = true;
					cell.isDestructible = true;
				} else if (pixel.Equals(emptyColor)) {
					cell.isEmpty = true;
				} else if (pixel.Equals(groundColor)) {
					cell.isGround = true;
					cell.isDestructible = true;
				} else if (pixel.Equals(bugColor)) {
					cell.isGround = true;
					cell.isDestructible = true;
					cell.hasLightning = true;
				} else if (pixel.Equals(gemColor)) {
					cell.isEmpty = true;
					cell.Occupy(new Gem(level));
				} else if (pixel.Equals(rockColor)) {
					cell.isEmpty = true;
					cell.Occupy(new Rock(level));
				} else if (pixel.Equals(scissorsColor)) {
					cell.isEmpty = true;
					cell.Occupy(new Scissors(level));
				} else if (pixel.Equals(starEnemyColor)) {
					cell.isEmpty = true;
					cell.Occupy(new StarsEnemy(level));
				} else if (pixel.Equals(playerColor)) {
					// Each player pixel makes a new placeholder and moves the start, so with
					// several player pixels the last one in scan order (x outer, y inner) is used.
					level.player.movable = new PlayerPlaceholder(level);
					level.player.gravity = level.data.gravity;
					level.player.x = x; level.player.y = y;
					cell.isEmpty = true;
					cell.Occupy(level.player.movable);
				} else if (pixel.Equals(redLedColor)) {
					cell.isWall = true;
					cell.gadget = Gadget.RedLed;
				} else if (pixel.Equals(greenLedColor)) {
					cell.isWall = true;
					cell.gadget = Gadget.GreenLed;
				} else if (pixel.Equals(blueLedColor)) {
					cell.isWall = true;
					cell.gadget = Gadget.BlueLed;
				} else if (pixel.Equals(barrierColor)) {
					cell.isWall = true;
					cell.gadget = Gadget.Barrier;
				} else if (pixel.Equals(exitColor)) {
					cell.isWall = true;
					cell.isDestructible = true;
					cell.gadget = Gadget.Exit;
				} else if (cell is Terminal) {
					cell.isWall = true;
					cell.isDestructible = true;
					cell.gadget = Gadget.Terminal;
				} else if (pixel.Equals(floppyConsumableColor)) {
					cell.isEmpty = true;
					cell.Occupy(new FloppyConsumable(level));
				} else if (pixel.Equals(floppyLaunchableColor)) {
					cell.isEmpty = true;
					cell.Occupy(new FloppyLaunchable(level));
				} else if (pixel.Equals(floppyPushableColor)) {
					cell.isEmpty = true;
					cell.Occupy(new FloppyPushable(level));
				} else if (cell is Teleport) { // Aby default bol v poslednom, inak by prebijal specialne gadgety.
					cell.isDestructible = true;
					cell.isWall = false;
				} else {
					cell.isWall = true;
				}

			} // end for y
		} // end for x

		// Find ports and teleport targets
		for (int i = 0; i < level.data.gravityPorts.Length; i++) {
			var port = level.data.gravityPorts[i];
			(level[port.x, level.grid.GetUpperBound(1) - port.y] as Teleport).gravityPort = port;
		}

		// Enable all the workarounds
		for (int i = 0; i < level.data.workarounds.Length; i++) {
			var work = level.data.workarounds[i];
			// Uses the same y flip as the ports. DelayFirstFall needs a movable in that cell.
			var cell = level[work.x, level.grid.GetUpperBound(1) - work.y];
			if (work.type == WorkaroundType.DelayFirstFall) {
				cell.movable.delayFirstFall = true;
			}
			if (work.type == WorkaroundType.SetDelayOnOccupy) {
				cell.setDelayOnFirstOccupy = true;
			}
		}
		level.infotronsNeeded = level.data.infotronsNeeded;
		level.freezeZonks = level.data.freezeZonks;
		level.hasHint = level.data.hint.hintType != HintType.None;

		// Only the pixels were needed, so the texture is released once the grid is filled.
		Resources.UnloadAsset(tex);
	}

	private void CreateGameObjects(LevelController level) {
		// Enemies are collected in scan order and stored as level.enemies once every cell is done.
		var enemies = new System.Collections.Generic.List<Enemy>();
		for (int x = 0; x < level.width; x++) {
			for (int y = 0; y < level.height; y++) {
				Cell cell = level.grid[x, y];

				if (cell.movable is Gem) {
					cell.movable.gameObject = Object.Instantiate(prefabs.gem, level.transform);
				}
				if (cell.movable is Rock) {
					cell.movable.gameObject = Object.Instantiate(prefabs.rock, level.transform);
				}
				if (cell.movable is FloppyPushable) {
					cell.movable.gameObject = Object.Instantiate(prefabs.floppyPushable, level.transform);
				}
				if (cell.movable is FloppyLaunchable) {
					cell.movable.gameObject = Object.Instantiate(prefabs.floppyLaunchable, level.transform);
				}
				if (cell.movable is FloppyConsumable) {
					cell.movable.gameObject = Object.Instantiate(prefabs.floppyConsumable, level.transform);
				}
				if (cell.movable is Scissors) {
					cell.movable.gameObject = Object.Instantiate(prefabs.scissors, level.transform);
					// A random start delay and pitch keep several enemies' sounds from playing in
					// unison.
					var source = cell.movable.gameObject.GetComponent<AudioSource>();
					source.PlayDelayed(Random.Range(0f, 0.25f));
					source.pitch = 1.0f + Random.Range(-0.1f, 0.2f);
				}
				if (cell.movable is StarsEnemy) {
					cell.movable.gameObject = Object.Instantiate(prefabs.starEnemy, level.transform);
					var source = cell.movable.gameObject.GetComponent<AudioSource>();
					source.PlayDelayed(Random.Range(0f, 0.5f));
					source.pitch = 1.0f + Random.Range(-0.25f, 0.25f);
				}
				if (cell.movable is Enemy) {
					enemies.Add(cell.movable as Enemy);
				}
				if (cell.movable is PlayerPlaceholder) {
					// No copy is made for the player; the placeholder is bound to the Player
					// object already in the scene.
					cell.movable.gameObject = level.player.gameObject;
				}

				// Any movable whose object carries a TrailController gets that trail linked to the
				// level and to itself.
				if (cell.movable != null && cell.movable.gameObject != null) {
					cell.movable.trail = cell.movable.gameObject.GetComponent<TrailController>();
					if (cell.movable.trail != null) {
						cell.movable.trail.level = level;
						cell.movable.trail.movable = cell.movable;
					}
				}

				if (cell.isGround) {
					cell.gameObject = Object.Instantiate(prefabs.ground, level.transform);

					if (cell.hasLightning) {
						var le = cell.gameObject.AddComponent<LightingGround>();
						le.level = level;
					}
				}
				if (cell.isWall) {
					// A destructible wall with no gadget gets a prefab only when its wallKind is
					// Simple; the break kinds get none here.
					if (cell.isDestructible && cell.gadget == Gadget.None) {
						if (cell.wallKind == WallKind.Simple)
							cell.gameObject = Object.Instantiate(prefabs.wall, level.transform);
					} else {
						if (cell.gadget == Gadget.RedLed) {
							cell.gameObject = Object.Instantiate(prefabs.redLed, level.transform);
						} else if (cell.gadget == Gadget.GreenLed) {
							cell.gameObject = Object.Instantiate(prefabs.greenLed, level.transform);
						} else if (cell.gadget == Gadget.BlueLed) {
							cell.gameObject = Object.Instantiate(prefabs.blueLed, level.transform);
						} else if (cell.gadget == Gadget.Barrier) {
							cell.gameObject = Object.Instantiate(prefabs.barrier, level.transform);
						} else if (cell.gadget == Gadget.Terminal) {
							cell.gameObject = Object.Instantiate(prefabs.terminal, level.transform);
						} else if (cell.gadget == Gadget.Exit) {
							cell.gameObject = Object.Instantiate(prefabs.exit, level.transform);
						} else if (gadgetMap.Contains(cell.gadget)) {
							// The index assumes prefabs.gadgets is ordered by Gadget enum value
							// minus one.
							cell.gameObject = Object.Instantiate(prefabs.gadgets[(int)cell.gadget - 1], level.transform);
						} else {
							cell.gameObject = Object.Instantiate(prefabs.border, level.transform);
						}

						if (cell.gadget == Gadget.RedLed || cell.gadget == Gadget.BlueLed || cell.gadget == Gadget.GreenLed) {
							cell.gameObject.GetComponentInChildren<LedLightAnimation>().level = level;
						}

					}
				}

				if (cell is Teleport) {
					var tp = cell as Teleport;
					if (tp.oneWay)
						cell.gameObject = Object.Instantiate(prefabs.teleport, level.transform);
					if (tp.twoWay)
						cell.gameObject = Object.Instantiate(prefabs.teleportBi, level.transform);
					if (tp.cross)
						cell.gameObject = Object.Instantiate(prefabs.teleportCross, level.transform);
					// For teleports that are not cross, the RotateContainer child is turned so its
					// z angle is -angle.
					if (!tp.cross) {
						var rot = cell.gameObject.GetComponentInChildren<RotateContainer>().transform;
						var angles = rot.localEulerAngles;
						angles.z = -tp.angle;
						rot.localEulerAngles = angles;
					}
				}
				if (cell is Terminal) (cell as Terminal).Init();

				// Alignment and movable Init come after the cell's objects exist.
				cell.AlignToGrid();
				if (cell.movable != null) cell.movable.Init();
			}
		}


		level.enemies = enemies.ToArray();
		// NormalizeWalls runs only after every cell has its object.
		level.NormalizeWalls();
	}

	private void CreateBackgroundSolids(LevelController level) {
		// The integer Random.Range overloads exclude the maximum. So there are 50 cubes, each with
		// depth scale 1 to 4 grid spacings, placed at grid positions inside the level, 0 to 9
		// spacings deep, and tilted -15 to 14 degrees on each axis.
		for (int i = 0; i < 50; i++) {
			var stone = Object.Instantiate(prefabs.backgroundCube, level.transform);
			float zScale = Random.Range(1, 5) * level.gridSpacing;
			stone.transform.position = new Vector3(
				Random.Range(0, level.width) * level.gridSpacing,
				Random.Range(0, level.height) * level.gridSpacing,
				Random.Range(0, 10) * level.gridSpacing + zScale / 2); // +scale/2: Na zaciatku tie posunute hlavne, aby netrcali k palete.
			stone.transform.localScale = new Vector3(Random.Range(1, 3), Random.Range(1, 5), zScale);
			stone.transform.localEulerAngles = new Vector3(Random.Range(-15, 15), Random.Range(-15, 15), Random.Range(-15, 15));
		}
	}

	private IEnumerator FallMovables(LevelController level) {
		// Waiting one frame lets Build and the player's AfterLevelBuild finish before the first
		// fall pass.
		yield return null;
		level.TryFallAllMovables();
	}

	private void InitBackground(LevelController level) {
		// Every LowPolyMesh2 in the scene is bound to this level and generated again with its
		// spacing and circuit trail prefab.
		var trails = Object.FindObjectsOfType<LowPolyMesh2>();
		foreach (var trail in trails) {
			trail.level = level;
			trail.gridSpacing = level.gridSpacing;
			trail.circuitTrailPrefab = level.prefabs.circuitTrail;
			trail.Generate();
		}
	}



}
