/*
 * Builds in code what the editor would hold: one SharedPrefabs asset and a LevelBuilder with four
 * levels, made once by Register, and two builders that EngineHost runs for the scenes "Menu"
 * (index 0) and "Scene" (index 1). Register has to run before either scene loads, since both
 * builders read the static prefabs and levelBuilder fields it fills, and every load reuses those
 * same instances. Each builder creates cameras, music, controllers and UI objects, then assigns
 * them to the controllers' public fields. Small helpers make named objects, components,
 * placeholder assets, curves and gradients.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

// The Unity editor's part: the two scenes ("Menu", "Scene"), the prefabs and the LevelBuilder asset, with their
// fields set as the editor would. Art is blank: placeholders that carry only a name.
public static class Scenes {
	/// <summary>
	/// Built once in Register and shared by the LevelBuilder and the menu, so prefabs are never
	/// rebuilt between scene loads.
	/// </summary>
	static SharedPrefabs prefabs;
	static LevelBuilder levelBuilder;

	public static void Register() {
		prefabs = MakePrefabs();
		levelBuilder = ScriptableObject.CreateInstance<LevelBuilder>();
		levelBuilder.name = "LevelBuilder";
		levelBuilder.prefabs = prefabs;
		// Four levels in this order, each with name, resource path, infotrons needed, best time,
		// freezeZonks, hint, gravity ports and workarounds; only GRAVITY has gravity ports and
		// only BASICS has workarounds.
		levelBuilder.levels = new[] {
			Level("BASICS", "Levels/level01", 3, 30, false, MakeHint(HintType.Swipe, 1, 22), null,
				Work(WorkaroundType.DelayFirstFall, 11, 1), Work(WorkaroundType.SetDelayOnOccupy, 12, 2)),
			Level("ENEMIES", "Levels/level02", 4, 40, false, MakeHint(HintType.CollectByLook, 1, 20), null),
			Level("PORTS", "Levels/level03", 2, 40, false, MakeHint(HintType.FloppyDrop, 7, 22), null),
			Level("GRAVITY", "Levels/level04", 1, 15, true, MakeHint(HintType.None, 0, 0), new[] {
				new GravityPort { x = 1, y = 2, gravity = true, freezeEnemies = true, freezeZonks = false },
				new GravityPort { x = 4, y = 3, gravity = false, freezeEnemies = false, freezeZonks = false } }),
		};
		EngineHost.RegisterScene("Menu", 0, BuildMenu);
		EngineHost.RegisterScene("Scene", 1, BuildGame);
	}

	// ---- helpers ----
	static GameObject Obj(string name, GameObject parent, params Type[] comps) {
		var go = new GameObject(name);
		if (parent) go.transform.SetParent(parent.transform, false);
		foreach (var t in comps) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Adds the component and runs the optional setter on it at once, so the builders can set
	/// fields inline.
	/// </summary>
	static T Add<T>(GameObject go, Action<T> set = null) where T : Component {
		var c = go.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}

	/// <summary>
	/// RectTransform is added ahead of the listed components.
	/// </summary>
	static GameObject Ui(string name, GameObject parent, params Type[] comps) {
		return Obj(name, parent, new[] { typeof(RectTransform) }.Concat(comps).ToArray());
	}

	static Text Label(string name, GameObject parent, string text = "") {
		return Add<Text>(Ui(name, parent), t => t.text = text);
	}

	static Image Picture(string name, GameObject parent, string sprite) {
		return Add<Image>(Ui(name, parent), i => i.sprite = Icon(sprite));
	}

	/// <summary>
	/// The listener is attached at build time; Program.Click later fires it through onClick.
	/// </summary>
	static Button Press(string name, GameObject parent, UnityEngine.Events.UnityAction listener) {
		var b = Add<Button>(Ui(name, parent));
		b.onClick.AddListener(listener);
		return b;
	}

	/// <summary>
	/// Prefabs are plain GameObjects flagged through EngineHost.MarkPrefab, all made once in
	/// MakePrefabs and kept in SharedPrefabs.
	/// </summary>
	static GameObject Prefab(string name) {
		var go = new GameObject(name);
		EngineHost.MarkPrefab(go);
		return go;
	}

	// An object with a child: the model that the code shakes, turns or scales.
	static GameObject Model(string name) {
		var go = Prefab(name);
		// The renderer sits on the child named "Model", and its material takes the prefab's name.
		Obj("Model", go, typeof(MeshRenderer)).GetComponent<MeshRenderer>().material = Mat(name);
		return go;
	}

	/// <summary>
	/// Placeholder assets that carry only a name; each call makes a new instance, so two calls with
	/// one name give two objects.
	/// </summary>
	static Material Mat(string name) { return new Material { name = name }; }
	static Sprite Icon(string name) { return new Sprite { name = name }; }
	static AudioClip Clip(string name) { return new AudioClip { name = name }; }
	/// <summary>
	/// Two clips, name + "1" and name + "2", e.g. explosion1 and explosion2.
	/// </summary>
	static AudioClip[] Clips(string name) { return new[] { Clip(name + "1"), Clip(name + "2") }; }

	// Keys as time, value pairs.
	static AnimationCurve Curve(params float[] tv) {
		// Pairs are read in order, and with an odd count the last value is dropped by the integer
		// halving. E.g. Curve(0, 1, 0.25f, 1.2f, 0.5f, 1) gives the keys (0, 1), (0.25, 1.2) and
		// (0.5, 1).
		var keys = new Keyframe[tv.Length / 2];
		for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(tv[2 * i], tv[2 * i + 1]);
		return new AnimationCurve(keys);
	}

	static Gradient Grad(Color from, Color to) {
		var g = new Gradient();
		// Alpha keys take the two colors' own alpha, so clear white to white fades alpha from 0 to
		// 1 along the gradient.
		g.SetKeys(new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) }, new[] { new GradientAlphaKey(from.a, 0), new GradientAlphaKey(to.a, 1) });
		return g;
	}

	static ParticleSystem Particles(GameObject go, float duration, bool playOnAwake = true) {
		// playOnAwake is true unless the caller passes false, as the sweat effects and the
		// fireworks burst do.
		return Add<ParticleSystem>(go, p => { p.duration = duration; p.playOnAwake = playOnAwake; });
	}

	static AudioSource Audio(GameObject go, string clip) {
		return Add<AudioSource>(go, a => a.clip = Clip(clip));
	}

	/// <summary>
	/// Every camera starts at z = -10; a null tag leaves the object's default tag.
	/// </summary>
	static GameObject MakeCamera(string name, string tag) {
		var go = Obj(name, null, typeof(Camera));
		if (tag != null) go.tag = tag;
		go.transform.position = new Vector3(0, 0, -10);
		return go;
	}

	/// <summary>
	/// Each scene builds its own Music object, with a looping music source and a menu source as
	/// children.
	/// </summary>
	static void Music() {
		var go = Obj("Music", null);
		var music = Add<MusicSingleton>(go);
		music.musicAudio = Audio(Obj("MusicAudio", go), "music");
		music.musicAudio.loop = true;
		music.menuAudio = Audio(Obj("MenuAudio", go), "click");
		music.audioMixer = new AudioMixer { name = "Mixer" };
	}

	static FadingController Fading() {
		var go = Ui("Fade", null);
		// The fade image is black and sits on the same object as the FadingController.
		return Add<FadingController>(go, f => f.image = Add<Image>(go, i => i.color = Color.black));
	}

	// The circuit-board background: one blank background (60 x 24 tiles 0) and a path table of 64 tiles where tile 0
	// holds one straight path across it, edge to edge (a trail runs on from tile to tile up to the grid's border).
	static void Background() {
		// Called at the end of both builders, so each scene gets its own background object.
		var go = Obj("Background", null, typeof(MeshRenderer));
		var table = new byte[1 + 1 + 6 + 63];
		table[0] = 1;
		table[1] = 3;
		byte[] points = { 0, 128, 128, 128, 255, 128 };
		Array.Copy(points, 0, table, 2, points.Length);
		Add<LowPolyMesh2>(go, m => {
			m.backgrounds = new[] { new TextAsset(new byte[60 * 24]) { name = "background" } };
			m.circuitPathData = new TextAsset(table) { name = "circuitPaths" };
		});
	}

	// ---- Menu (build index 0) ----
	static void BuildMenu() {
		MakeCamera("Main Camera", "MainCamera");
		var backgroundCamera = MakeCamera("Background Camera", null).GetComponent<Camera>();
		Music();
		var menuObject = Obj("Menu", null);
		var menu = Add<MenuController>(menuObject);
		Add<TouchableController>(menuObject);

		var canvas = Ui("Canvas", null, typeof(Animator), typeof(MenuEvents));
		var canvasAnimator = canvas.GetComponent<Animator>();
		canvasAnimator.DeclareState("ScoreOut", 0.15f, "ScoreOutFinished");
		canvasAnimator.DeclareState("ScoreIn", 0.15f, "ScoreInFinished");
		var levelNumber = Label("LevelNumber", canvas);
		var levelName = Label("LevelName", canvas);
		var timerGroup = Ui("TimerGroup", canvas);
		var timer = Label("Timer", timerGroup);
		var starsGroup = Ui("Stars", canvas);
		// Star1 to Star3, all with the "star" sprite; menu.stars keeps them in that order.
		var stars = Enumerable.Range(1, 3).Select(i => Picture("Star" + i, starsGroup, "star")).ToArray();
		var lockPanel = Picture("LockPanel", canvas, "lock").gameObject;
		var playGroup = Ui("PlayGroup", canvas);
		var play = Picture("play", playGroup, "play").gameObject;
		// PlayButton gets an Animator of its own on the same object and a reference back to the
		// menu.
		var playButton = Add<PlayButton>(play, p => { p.animator = Add<Animator>(play); p.menuController = menu; });
		// The listeners bind to this MenuController instance, which exists before the buttons.
		var music = Press("music", canvas, menu.OnMusicButtonClick);
		var sfx = Press("sfx", canvas, menu.OnSpeakerButtonClick);
		var arrows = Ui("Arrows", canvas, typeof(CanvasGroup));
		// Pivots at the left and right edges for the two arrows.
		Ui("ArrowLeft", arrows).GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
		Ui("ArrowRight", arrows).GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
		// Keys (0, 0), (0.5, 10) and (1, 0): the curve rises to 10 halfway and falls back to 0,
		// and, evaluated linearly, gives 5 at 0.25.
		Add<ArrowManager>(arrows, a => a.curve = Curve(0, 0, 0.5f, 10, 1, 0));

		var eventSystem = Add<EventSystem>(Obj("EventSystem", null));
		var fading = Fading();
		// 0.5625 is 9/16.
		Add<ScreenAspectScale>(Obj("ScreenAspectScale", null), s => { s.minScale = 1; s.factor = 0.5625f; });

		// Fields are assigned only after all objects exist, since several point at objects made
		// above.
		menu.prefabs = prefabs;
		menu.backgroundCamera = backgroundCamera;
		menu.levelBuilder = levelBuilder;
		menu.fading = fading;
		menu.levelNameText = levelName;
		menu.levelNumberText = levelNumber;
		menu.timerText = timer;
		menu.canvasAnimator = canvasAnimator;
		menu.stars = stars;
		menu.starsGroup = starsGroup;
		menu.timerGroup = timerGroup;
		menu.lockPanelGroup = lockPanel;
		menu.playButtonGroup = playGroup;
		menu.lockedTextColor = Color.gray;
		menu.eventSystem = eventSystem;
		// The touch collider lives on the Menu object itself, next to the MenuController and
		// TouchableController.
		menu.touchCollider = Add<Collider2D>(menuObject);
		menu.playButton = playButton;
		menu.musicOn = Icon("musicOn");
		menu.musicOff = Icon("musicOff");
		menu.speakerOn = Icon("speakerOn");
		menu.speakerOff = Icon("speakerOff");
		menu.musicButton = music;
		menu.sfxButton = sfx;
		// The icon images are children of their buttons, separate from the Button objects.
		menu.musicButtonImage = Add<Image>(Ui("musicIcon", music.gameObject));
		menu.sfxButtonImage = Add<Image>(Ui("sfxIcon", sfx.gameObject));
		Background();
	}

	// ---- Scene (build index 1): the level ----
	static void BuildGame() {
		// The overlay starts disabled on the main camera; the flash below holds it.
		var overlay = Add<ScreenOverlay>(MakeCamera("Main Camera", "MainCamera"), o => o.enabled = false);
		Music();
		// GameController gets the shared LevelBuilder from Register.
		Add<GameController>(Obj("GameController", null), g => g.levelBuilder = levelBuilder);

		var playerObject = Obj("Player", null);
		// Player hierarchy: Player, Envelope (tagged "PlayerEnvelope"), Rotation, Body with
		// Breathing, then Ham and Smile; the sweat effects hang on Envelope and the sounds on
		// Sound under Player.
		var player = Add<Player>(playerObject);
		// "Step" is both declared and the default state.
		player.hamAnimator = Add<Animator>(playerObject, a => { a.DeclareState("Step", 0.25f, "EndHam"); a.defaultState = "Step"; });
		var envelope = Obj("Envelope", playerObject);
		envelope.tag = "PlayerEnvelope";
		player.rotationTransform = Obj("Rotation", envelope).transform;
		var body = Obj("Body", player.rotationTransform.gameObject, typeof(Breathing));
		player.hamAwatar = Obj("Ham", body);
		// The mesh declares two blend shapes for the Ham renderer.
		player.hamShapes = Add<SkinnedMeshRenderer>(player.hamAwatar, s => s.sharedMesh = new Mesh { name = "Ham", blendShapeCount = 2 });
		player.smileAwatar = Obj("Smile", body);
		player.smileRenderer = Add<MeshRenderer>(player.smileAwatar, r => r.material = Mat("smile"));
		// This is a separate material from the one on smileRenderer, though both are named
		// "smile".
		player.smileMaterial = Mat("smile");
		player.pushMaterial = Mat("push");
		player.smileLeft = Mat("smileLeft");
		player.smileRight = Mat("smileRight");
		player.smileUp = Mat("smileUp");
		player.smileDown = Mat("smileDown");
		player.smileDrop = Mat("smileDrop");
		player.leftSweat = Particles(Obj("LeftSweat", envelope), 1, false);
		player.rightSweat = Particles(Obj("RightSweat", envelope), 1, false);
		player.infotronConsumeFlash = Add<OverlayFlash>(Obj("Flash", playerObject), f => {
			// Keys (0, 0), (0.1, 0.4) and (0.3, 0): the curve peaks at 0.4 after 0.1 and is back
			// to 0 at 0.3.
			f.curve = Curve(0, 0, 0.1f, 0.4f, 0.3f, 0);
			f.screenOverlay = overlay;
			f.enabled = false;
		});
		// Over 0.4 the teleport moves from 0 to 1 and turns from 0 to 360, so 90 degrees at 0.1,
		// while its scale dips to 0.6 at 0.2 and returns to 1.
		player.teleportMovingCurve = Curve(0, 0, 0.4f, 1);
		player.teleportScaleCurve = Curve(0, 1, 0.2f, 0.6f, 0.4f, 1);
		player.teleportRotationCurve = Curve(0, 0, 0.4f, 360);
		// Terminal scale peaks at 1.2 at 0.25; exit scale falls from 1 to 0 over 0.5.
		player.terminalScaleCurve = Curve(0, 1, 0.25f, 1.2f, 0.5f, 1);
		player.exitLightCurve = Curve(0, 0.5f, 0.5f, 2, 1, 0.5f);
		player.exitScaleCurve = Curve(0, 1, 0.5f, 0);
		var code = Obj("TerminalCode", playerObject);
		Add<MeshRenderer>(code, r => r.material = Mat("terminalCode"));
		player.terminalCodeScrolling = Add<ScrollingTexture>(code);
		player.trailGradient = Grad(new Color(1, 1, 1, 0), Color.white);
		player.zonkEmission = Grad(Color.black, new Color(1, 0.5f, 0));
		player.soundObject = Obj("Sound", playerObject);
		player.leftAudio = Audio(Obj("Left", player.soundObject), "left");
		player.rightAudio = Audio(Obj("Right", player.soundObject), "right");
		player.topAudio = Audio(Obj("Top", player.soundObject), "top");
		player.bottomAudio = Audio(Obj("Bottom", player.soundObject), "bottom");
		// The four directional sources sit one unit off Sound in each direction.
		player.leftAudio.transform.localPosition = Vector3.left;
		player.rightAudio.transform.localPosition = Vector3.right;
		player.topAudio.transform.localPosition = Vector3.up;
		player.bottomAudio.transform.localPosition = Vector3.down;
		player.ambientAudio = Audio(Obj("Ambient", player.soundObject), "ambient");
		player.ambientAudio.loop = true;

		// GUI and Pause each carry a GraphicRaycaster; pause keeps both, in raycaster and
		// guiRaycaster.
		var guiObject = Ui("GUI", null, typeof(GraphicRaycaster));
		var gui = Add<GuiController>(guiObject);
		Add<Animator>(guiObject, a => {
			a.DeclareState("InfotronIncrement", 0.3f, "InfotronIncrementFinished");
			a.DeclareState("FloppyIncrement", 0.3f, "FloppyIncrementFinished");
			a.DeclareState("WinIn", 2f, "HideWinMessage");
			a.DeclareState("WinOut", 0.5f, "WinMessageDidHide");
			a.DeclareState("HintAnimation", 4f);
		});
		gui.infotronText = Label("Infotrons", guiObject);
		gui.floppyText = Label("Floppies", guiObject);
		gui.hintText = Label("Hint", guiObject);
		gui.positive = Color.green;
		gui.negative = Color.red;
		gui.pauseButtonGameObject = Press("pause", guiObject, gui.OnPausePressed).gameObject;

		var pauseObject = Ui("Pause", guiObject, typeof(GraphicRaycaster));
		// Pause starts inactive, so Program.Click finds none of its buttons until it is shown.
		pauseObject.SetActive(false);
		var pause = Add<PauseController>(pauseObject);
		pause.anim = Add<Animator>(pauseObject, a => {
			a.DeclareState("PauseOn", 0.3f, "DidShow");
			a.DeclareState("PauseOff", 0.3f, "DidHide");
			a.defaultState = "PauseOn";
			// UnscaledTime keeps the pause animation running while Time.timeScale is 0.
			a.updateMode = AnimatorUpdateMode.UnscaledTime;
		});
		pause.blurImage = Add<Image>(Ui("Blur", pauseObject), i => i.material = Mat("blur"));
		pause.updateBlur = true;
		pause.blurTintColor = new Color(0, 0, 0, 0.5f);
		pause.blurSize = 2;
		pause.blurVibrancy = 0.2f;
		// Only resume is stored, as defaultButton; restart and exit are reached through their
		// listeners.
		pause.defaultButton = Press("resume", pauseObject, pause.OnResumePressed);
		Press("restart", pauseObject, pause.OnRestartPressed);
		Press("exit", pauseObject, pause.OnExitPressed);
		pause.raycaster = pauseObject.GetComponent<GraphicRaycaster>();
		pause.guiRaycaster = guiObject.GetComponent<GraphicRaycaster>();
		gui.pauseController = pause;

		var ending = Add<EndingController>(Ui("Ending", guiObject));
		ending.winDialog = Ui("WinDialog", ending.gameObject);
		ending.timeText = Label("Time", ending.winDialog);
		ending.infotronsText = Label("InfotronCount", ending.winDialog);
		ending.floppiesText = Label("FloppyCount", ending.winDialog);
		ending.scissorsText = Label("ScissorsCount", ending.winDialog);
		ending.electronsText = Label("ElectronCount", ending.winDialog);
		ending.stars = Enumerable.Range(1, 3).Select(i => Add<WinningStar>(Picture("WinStar" + i, ending.winDialog, "star").gameObject)).ToArray();
		Press("next", ending.winDialog, ending.OnNextPressed);
		// The win dialog, the game over dialog and the pause panel all have a button named
		// "restart", and both dialogs have one named "menu"; Click takes the first active one, and
		// Pause comes ahead of Ending under GUI.
		Press("restart", ending.winDialog, ending.OnRestartPressed);
		Press("menu", ending.winDialog, ending.OnMenuPressed);
		ending.gameOverDialog = Ui("GameOverDialog", ending.gameObject);
		Label("GameOver", ending.gameOverDialog, "GAME OVER");
		Press("restart", ending.gameOverDialog, ending.OnRestartPressed);
		Press("menu", ending.gameOverDialog, ending.OnMenuPressed);
		// Both dialogs start hidden.
		ending.winDialog.SetActive(false);
		ending.gameOverDialog.SetActive(false);
		gui.endingController = ending;

		// Only PauseController gets this EventSystem.
		pause.eventSystem = Add<EventSystem>(Obj("EventSystem", null));
		Fading();
		Background();
	}

	// ---- the prefabs ----
	static SharedPrefabs MakePrefabs() {
		// Every prefab and clip lives in this one asset, which Register hands to the LevelBuilder
		// and BuildMenu to the MenuController.
		var p = ScriptableObject.CreateInstance<SharedPrefabs>();
		p.name = "SharedPrefabs";
		p.touchableBoard = TouchableBoardPrefab();
		p.circuitTrail = Model("circuitTrail");
		p.backgroundCube = Model("backgroundCube");

		p.explosion = Prefab("explosion");
		Particles(p.explosion, 1f);
		Audio(Obj("Audio", p.explosion), "explosion");

		p.gem = Model("gem");
		// Two trail children with renderers, which TrailController gets in this order.
		var trails = new[] { Obj("Trail1", p.gem, typeof(MeshRenderer)), Obj("Trail2", p.gem, typeof(MeshRenderer)) };
		Add<TrailController>(p.gem, t => t.objects = trails);
		p.rock = Prefab("rock");
		var rockMaterial = Mat("rock");
		rockMaterial.SetColor("_EmissionColor", Color.black);
		// The rock is built by hand: rock, then Model, then Mesh holding the renderer, one level
		// deeper than Model() puts it, with its material's emission set to black.
		Add<MeshRenderer>(Obj("Mesh", Obj("Model", p.rock)), r => r.material = rockMaterial);
		p.scissors = EnemyPrefab("scissors");
		p.starEnemy = EnemyPrefab("starEnemy");
		p.floppyConsumable = Model("floppyConsumable");
		p.floppyLaunchable = Model("floppyLaunchable");
		p.floppyPushable = Model("floppyPushable");
		p.floppyDrop = Model("floppyDrop");
		Add<FloppyDrop>(p.floppyDrop);
		p.floppyReveal = Model("floppyReveal");

		p.ground = Model("ground");
		p.wall = Model("wall");
		p.border = Model("border");
		p.barrier = Model("barrier");
		p.redLed = Led("redLed");
		p.greenLed = Led("greenLed");
		p.blueLed = Led("blueLed");
		// Six gadget models, in this array order, each built by Model.
		p.gadgets = new[] { "capacitor1", "capacitor2", "capacitor3", "resistor1", "resistor2", "resistor3" }.Select(Model).ToArray();
		p.terminal = Model("terminal");
		p.exit = Model("exit");
		// The exit's Door animator starts disabled; exit and exitReveal each get a Light child.
		Add<Animator>(Obj("Door", p.exit), a => a.enabled = false);
		Add<Light>(Obj("Light", p.exit));
		p.exitReveal = Model("exitReveal");
		Add<Light>(Obj("Light", p.exitReveal));
		p.exitEvaporate = Model("exitEvaporate");
		Particles(p.exitEvaporate.GetChild(), 1f);
		p.fireworks = Prefab("fireworks");
		// The Fireworks component sits on a child, with a burst that does not play on awake.
		var fireworks = Obj("Fireworks", p.fireworks, typeof(Fireworks));
		Particles(Obj("Burst", fireworks), 2f, false);
		p.teleport = Port("teleport");
		p.teleportBi = Port("teleportBi");
		p.teleportCross = Model("teleportCross");
		p.doubleWall = Model("doubleWall");
		p.breakWallA = Model("breakWallA");
		p.breakWallB = Model("breakWallB");
		p.sparks = Model("sparks");
		Particles(p.sparks.GetChild(), 1f);

		p.bugLightning = Prefab("bugLightning");
		Audio(p.bugLightning, "lightning");
		// Spark1 to Spark3 last 0.3, 0.6 and 0.9.
		for (int i = 1; i <= 3; i++) Particles(Obj("Spark" + i, p.bugLightning), 0.3f * i);
		Add<Light>(Obj("Light", p.bugLightning));
		p.wallImpact = Prefab("wallImpact");
		Audio(p.wallImpact, "wallImpact");
		p.rockImpactSound = Prefab("rockImpactSound");
		Audio(p.rockImpactSound, "rockImpact");
		p.consumeGem = Prefab("consumeGem");
		Add<Light>(Obj("Light", p.consumeGem));
		p.consumeGemSlow = Prefab("consumeGemSlow");
		Add<Light>(Obj("Light", p.consumeGemSlow));
		p.consumeFloppy = Model("consumeFloppy");

		p.collectSingleSound = Clip("collectSingle");
		p.collectMultiSound = Clip("collectMulti");
		p.zonkRoll = Clip("zonkRoll");
		p.unlockClip = Clip("unlock");
		p.lockedDoorClip = Clip("lockedDoor");
		p.flourishClip = Clip("flourish");
		p.swoopClip = Clip("swoop");
		p.longSwoopClip = Clip("longSwoop");
		p.floppyCollectSounds = Clips("floppyCollect");
		p.explosionSounds = Clips("explosion");
		p.zonkImpacts = Clips("zonkImpact");
		p.zonkDullImpacts = Clips("zonkDullImpact");
		p.zonkPush = Clips("zonkPush");
		return p;
	}

	// Snik snak and electron: the sound, and a model that animates and sparks.
	static GameObject EnemyPrefab(string name) {
		var go = Prefab(name);
		// The AudioSource goes on first, because DynamicAudioPriority's Awake caches
		// GetComponent<AudioSource>() when it is added.
		Audio(go, name).loop = true;
		Add<DynamicAudioPriority>(go);
		var model = Obj("Model", go, typeof(Animator));
		// float.MaxValue as duration, so the particles have no end in practice.
		Particles(model, float.MaxValue);
		return go;
	}

	/// <summary>
	/// The Led child gets a curve rising from 0 to 1 at 0.5 and back to 0 at 1, an emission
	/// gradient from black to white, and a Light child.
	/// </summary>
	static GameObject Led(string name) {
		var go = Prefab(name);
		var led = Obj("Led", go);
		Add<MeshRenderer>(led, r => r.material = Mat(name));
		Add<LedLightAnimation>(led, l => {
			l.curve = Curve(0, 0, 0.5f, 1, 1, 0);
			l.emissionGradient = Grad(Color.black, Color.white);
		});
		Add<Light>(Obj("Light", led));
		return go;
	}

	static GameObject Port(string name) {
		var go = Prefab(name);
		// Port, then Rotate with RotateContainer, then Model with the renderer.
		Obj("Model", Obj("Rotate", go, typeof(RotateContainer)), typeof(MeshRenderer));
		return go;
	}

	// The level's board in the menu: an animated cube holding the Board and Lock faces, each glowing.
	static GameObject TouchableBoardPrefab() {
		var go = Prefab("touchableBoard");
		var cube = Obj("Cube", go, typeof(Animator));
		// Done for Board and Lock: each face gets Fixed, Vertices and four Vertex objects at (±1,
		// ±1), and a glow object, e.g. "BoardGlow", that sits under Cube rather than under the
		// face.
		foreach (var type in new[] { TouchableBoardType.Board, TouchableBoardType.Lock }) {
			var face = Obj(type.ToString(), cube);
			var fixedTransform = Obj("Fixed", face).transform;
			var vertices = Obj("Vertices", fixedTransform.gameObject);
			Vector2[] corners = { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(-1, 1), new Vector2(1, 1) };
			foreach (var c in corners) Obj("Vertex", vertices).transform.localPosition = c;
			var glowObject = Obj(type + "Glow", cube, typeof(MeshRenderer));
			var glow = Add<GlowMesh>(glowObject, g => {
				// The glow is pointed at this face's Vertices object.
				g.verticesParent = vertices.transform;
				g.gradient = Grad(new Color(1, 1, 1, 0), Color.white);
				g.offset = 0.1f;
			});
			glowObject.GetComponent<MeshRenderer>().material = Mat("glow");
			Add<TouchableBoard>(face, b => {
				b.type = type;
				b.sensitivity = 30;
				b.glow = glow;
				// Keys (0, 0.5), (1, 1) and (2, 0.5): the glow goes from 0.5 up to 1 and back over
				// two units.
				b.glowCurve = Curve(0, 0.5f, 1, 1, 2, 0.5f);
				b.fixedTransform = fixedTransform;
			});
		}
		return go;
	}

	// ---- the levels ----
	static LevelData Level(string name, string path, int needed, float best, bool freezeZonks, Hint hint, GravityPort[] ports, params Workaround[] works) {
		// Both names get the same text and gravity starts false for every level; a null ports
		// array becomes an empty one, and no workarounds give an empty params array.
		var d = ScriptableObject.CreateInstance<LevelData>();
		d.name = name;
		d.levelName = name;
		d.resourcePath = path;
		d.infotronsNeeded = needed;
		d.bestTime = best;
		d.gravity = false;
		d.freezeZonks = freezeZonks;
		d.gravityPorts = ports ?? new GravityPort[0];
		d.workarounds = works;
		d.hint = hint;
		return d;
	}

	static Hint MakeHint(HintType type, int x, int y) { return new Hint { hintType = type, x = x, y = y }; }

	static Workaround Work(WorkaroundType type, int x, int y) { return new Workaround { type = type, x = x, y = y }; }
}
