/*
 * Drives the game from a script: registers the built scenes, loads "Menu", then turns each line of
 * standard input into simulated keys, touches or clicks plus fixed engine steps, so a script's
 * timing is counted in frames. Input set by hold, swipe and tap is cleared before the command
 * returns. Show prints the active scene's name, its level grid one character per cell, and the
 * texts, images and buttons of active objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The Unity player's part: loads the menu, then plays the commands read from standard input (the README lists them).
public static class Program {
	/// <summary>
	/// One frame at 60 per second; "wait 60" advances one second of game time.
	/// </summary>
	const float Frame = 1f / 60;

	static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
		{ "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow },
		{ "space", KeyCode.Space }, { "enter", KeyCode.Return }, { "escape", KeyCode.Escape },
	};

	public static void Main() {
		// Must come before LoadScene, which needs "Menu" registered with EngineHost.
		Scenes.Register();
		SceneManager.LoadScene("Menu");
		string line;
		while ((line = Console.ReadLine()) != null) Run(line.Trim());
	}

	public static void Run(string line) {
		if (line.Length == 0 || line.StartsWith("#")) return;
		// A null separator splits on any whitespace, so "wait   5" gives ["wait", "5"]; a missing
		// argument makes the indexing or parsing throw.
		var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		switch (a[0]) {
			case "wait": Wait(int.Parse(a[1])); break;
			case "hold":
				// All names are checked first, so "hold left+jump 5" reports jump and holds
				// nothing.
				var unknown = a[1].Split('+').FirstOrDefault(k => !keys.ContainsKey(k));
				if (unknown != null) { Console.Error.WriteLine("unknown key: " + unknown); break; }
				var held = a[1].Split('+').Select(k => keys[k]).ToArray();
				foreach (var k in held) Input.SetKey(k, true);
				Wait(int.Parse(a[2]));
				foreach (var k in held) Input.SetKey(k, false);
				break;
			// dx and dy are fractions of the screen's width and height, parsed with the invariant
			// culture.
			case "swipe": Swipe(Number(a[1]), Number(a[2]), int.Parse(a[3])); break;
			case "tap":
				// Two frames, Began then Ended at the centre with no movement; clearing leaves
				// later frames with no touch.
				Touch(TouchPhase.Began, Middle(), Vector2.zero);
				Touch(TouchPhase.Ended, Middle(), Vector2.zero);
				Input.SetTouches();
				break;
			case "click": Click(a[1]); break;
			case "show": Console.Write(Show()); break;
			default: Console.Error.WriteLine("unknown command: " + line); break;
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Wait(int frames) {
		for (int i = 0; i < frames; i++) EngineHost.Step(Frame);
	}

	static Vector2 Middle() { return new Vector2(Screen.width / 2f, Screen.height / 2f); }

	// One frame with one touch in the given phase.
	static void Touch(TouchPhase phase, Vector2 position, Vector2 delta) {
		Input.SetTouches(new Touch { fingerId = 0, position = position, deltaPosition = delta, phase = phase });
		EngineHost.Step(Frame);
	}

	/// <summary>
	/// Began, then frames Moved steps along even slices of the path, then Stationary and Ended at
	/// the end point: frames + 3 engine steps in all. With dx 0.5, frames 4 and a width of 800, the
	/// Moved positions go 100, 200, 300 and 400 pixels right, each with a delta of 100.
	/// </summary>
	static void Swipe(float dx, float dy, int frames) {
		var start = Middle();
		var move = new Vector2(dx * Screen.width, dy * Screen.height);
		Touch(TouchPhase.Began, start, Vector2.zero);
		for (int i = 1; i <= frames; i++) Touch(TouchPhase.Moved, start + move * ((float)i / frames), move / frames);
		Touch(TouchPhase.Stationary, start + move, Vector2.zero);
		Touch(TouchPhase.Ended, start + move, Vector2.zero);
		Input.SetTouches();
	}

	static void Click(string name) {
		// First active match in hierarchy order, so a name shared by several objects resolves to
		// the first.
		var go = Walk().FirstOrDefault(g => g.name == name && (g.GetComponent<Button>() || g.GetComponents<MonoBehaviour>().Any(IsPointerHandler)));
		if (go == null) {
			Console.WriteLine("no " + name);
			return;
		}
		var button = go.GetComponent<Button>();
		if (button) button.onClick.Invoke();
		else {
			// Other targets get down, up and click at the screen's centre, in that order, on every
			// handler of the object.
			var data = new PointerEventData(EventSystem.current) { position = Middle(), pressPosition = Middle() };
			var handlers = go.GetComponents<MonoBehaviour>();
			foreach (var h in handlers.OfType<IPointerDownHandler>()) h.OnPointerDown(data);
			foreach (var h in handlers.OfType<IPointerUpHandler>()) h.OnPointerUp(data);
			foreach (var h in handlers.OfType<IPointerClickHandler>()) h.OnPointerClick(data);
		}
		EngineHost.Step(Frame);
	}

	static bool IsPointerHandler(MonoBehaviour b) {
		return b is IPointerDownHandler || b is IPointerUpHandler || b is IPointerClickHandler;
	}

	// Every active object of the scene, in hierarchy order.
	static IEnumerable<GameObject> Walk() {
		// Roots are pushed in reverse and children last-first, so pops come out in hierarchy
		// order, parent before children; a hidden object's subtree is never pushed.
		var stack = new Stack<Transform>(EngineHost.RootObjects.Select(g => g.transform).Reverse());
		while (stack.Count > 0) {
			var t = stack.Pop();
			if (!t.gameObject.activeSelf) continue;
			yield return t.gameObject;
			for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
		}
	}

	public static string Show() {
		var sb = new StringBuilder();
		sb.Append("scene ").Append(SceneManager.GetActiveScene().name).Append('\n');
		var level = UnityEngine.Object.FindObjectOfType<LevelController>();
		if (level && level.grid != null)
			for (int y = level.height - 1; y >= 0; y--) {
				for (int x = 0; x < level.width; x++) sb.Append(CellChar(level.grid[x, y]));
				sb.Append('\n');
			}
		foreach (var go in Walk()) {
			var text = go.GetComponent<Text>();
			// Texts and images are listed only when enabled; buttons always.
			if (text && text.enabled) sb.Append("text ").Append(go.name).Append(": ").Append(text.text).Append('\n');
			var image = go.GetComponent<Image>();
			if (image && image.enabled) sb.Append("image ").Append(go.name).Append(image.sprite ? ": " + image.sprite.name : "").Append('\n');
			if (go.GetComponent<Button>()) sb.Append("button ").Append(go.name).Append('\n');
		}
		return sb.ToString();
	}

	// One character a cell; a movable wins over its terrain.
	static char CellChar(Cell c) {
		switch (c.movable) {
			case PlayerPlaceholder _: return 'M';
			case Explosion _: return '@';
			case FloppyDropped _: return 'D';
			case Gem _: return '*';
			case Rock _: return 'o';
			case Scissors _: return 's';
			case StarsEnemy _: return 'e';
			case FloppyConsumable _: return 'd';
			case FloppyLaunchable _: return 'y';
			case FloppyPushable _: return 'u';
		}
		if (c is Teleport port) {
			// 1, 2, 4 and 8 give arrows; 5 (1 | 4) gives '-', 10 (2 | 8) '|', and any other value,
			// e.g. 15, '+'.
			switch (port.flags) {
				case 1: return '>';
				case 2: return 'v';
				case 4: return '<';
				case 8: return '^';
				case 5: return '-';
				case 10: return '|';
				default: return '+';
			}
		}
		if (c.isGround) return c.hasLightning ? ',' : '.';
		if (!c.isWall) return ' ';
		switch (c.gadget) {
			case Gadget.Exit: return 'X';
			case Gadget.Terminal: return 'T';
			case Gadget.RedLed: return 'r';
			case Gadget.GreenLed: return 'g';
			case Gadget.BlueLed: return 'b';
			case Gadget.Barrier: return '%';
			case Gadget.None: break;
			// Other gadgets print as the digit of their value, e.g. 3 gives '3'; None falls
			// through to the wall kinds.
			default: return (char)('0' + (int)c.gadget);
		}
		// Indestructible walls are '#' whatever their kind.
		if (!c.isDestructible) return '#';
		switch (c.wallKind) {
			case WallKind.ComboLeft: return '[';
			case WallKind.ComboRight: return ']';
			case WallKind.ComboTop: return 'A';
			case WallKind.ComboBottom: return 'V';
			case WallKind.BreakLeft: return '(';
			case WallKind.BreakRight: return ')';
			case WallKind.BreakTop: return 'a';
			case WallKind.BreakBottom: return 'v';
			default: return '=';
		}
	}
}
