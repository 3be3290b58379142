// Stands in for Unity's UnityEngine.Input, Touch and TouchPhase (engine stand-in): Unity's default Input Manager;
// the host presses keys and places touches between frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static List<Touch> current = new List<Touch>();

		// Axis or button name -> negative keys, positive keys.
		static readonly Dictionary<string, KeyCode[][]> axes = new Dictionary<string, KeyCode[][]> {
			{ "Horizontal", new[] { new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D } } },
			{ "Vertical", new[] { new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W } } },
			{ "Submit", new[] { new KeyCode[0], new[] { KeyCode.Return } } },
			{ "Cancel", new[] { new KeyCode[0], new[] { KeyCode.Escape } } },
			{ "Jump", new[] { new KeyCode[0], new[] { KeyCode.Space } } },
		};

		/// <summary>
		/// Only these names, the letters a to z and joystick buttons 0 to 19 resolve; Unity also
		/// accepts names such as digits or "left shift", which throw here.
		/// </summary>
		static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode> {
			{ "backspace", KeyCode.Backspace }, { "tab", KeyCode.Tab }, { "return", KeyCode.Return }, { "escape", KeyCode.Escape },
			{ "space", KeyCode.Space }, { "enter", KeyCode.KeypadEnter }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow },
			{ "right", KeyCode.RightArrow }, { "left", KeyCode.LeftArrow },
		};

		static Input() {
			for (char c = 'a'; c <= 'z'; c++) names[c.ToString()] = KeyCode.A + (c - 'a');
			for (int i = 0; i < 20; i++) names["joystick button " + i] = KeyCode.JoystickButton0 + i;
		}

		/// <summary>
		/// This is never set, so it stays Vector3.zero, whereas Unity reports the mouse's pixel
		/// position.
		/// </summary>
		public static Vector3 mousePosition { get; }

		public static void SetKey(KeyCode key, bool held) {
			if (held && Input.held.Add(key)) down.Add(key);
			else if (!held && Input.held.Remove(key)) up.Add(key);
		}

		public static void SetTouches(params Touch[] touches) { current = new List<Touch>(touches); }

		public static void Clear() {
			held.Clear();
			down.Clear();
			up.Clear();
			current.Clear();
		}

		internal static void EndFrame() {
			down.Clear();
			up.Clear();
			current = current.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToList();
		}

		static KeyCode Key(string name) {
			if (names.TryGetValue(name, out var k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		static KeyCode[][] Axis(string name) {
			if (axes.TryGetValue(name, out var a)) return a;
			throw new ArgumentException("Input Axis " + name + " is not setup.");
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetKeyDown(string name) => GetKeyDown(Key(name));

		public static float GetAxisRaw(string axisName) {
			var a = Axis(axisName);
			return (a[1].Any(held.Contains) ? 1f : 0f) - (a[0].Any(held.Contains) ? 1f : 0f);
		}

		public static bool GetButton(string buttonName) => Axis(buttonName).Any(k => k.Any(held.Contains));

		public static int touchCount => current.Count;
		public static Touch[] touches => current.ToArray();
	}
}
