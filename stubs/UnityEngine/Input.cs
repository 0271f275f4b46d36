// Stand-in for Unity's Input: the device stand-in; keys, button axes and touches are what the host set (Host.SetKey/SetButton/SetTouches).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		class State { public bool held, down, up; }

		static readonly Dictionary<string, State> keys = new Dictionary<string, State>();
		static readonly Dictionary<string, State> buttons = new Dictionary<string, State>();
		static Touch[] current = new Touch[0];

		public static bool GetKey(KeyCode key) { return Key(key.ToString()).held; }
		public static bool GetKeyDown(KeyCode key) { return Key(key.ToString()).down; }
		public static bool GetKeyDown(string name) { return Key(name).down; }
		public static bool GetKeyUp(KeyCode key) { return Key(key.ToString()).up; }
		public static bool GetKeyUp(string name) { return Key(name).up; }

		public static bool GetButtonUp(string axis) {
			State s;
			if (!buttons.TryGetValue(axis, out s)) throw new ArgumentException("Input Button " + axis + " is not setup.");
			return s.up;
		}

		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }

		static State Key(string name) {
			State s;
			return keys.TryGetValue(name, out s) ? s : new State();
		}

		static void Set(Dictionary<string, State> states, string name, bool down) {
			State s;
			if (!states.TryGetValue(name, out s)) states[name] = s = new State();
			if (down && !s.held) s.down = true;
			if (!down && s.held) s.up = true;
			s.held = down;
		}

		// Host side: "joystick button 0" style names, or a KeyCode.
		internal static void SetKey(string name, bool down) { Set(keys, name, down); }
		internal static void SetKey(KeyCode key, bool down) { Set(keys, key.ToString(), down); }
		// Defines the axis too.
		internal static void SetButton(string axis, bool down) { Set(buttons, axis, down); }
		internal static void SetTouches(Touch[] touches) { current = (Touch[])touches.Clone(); }

		// Host side, at the end of each frame: a press or release shows in GetKeyDown/GetKeyUp/GetButtonUp for one frame;
		// a touch that is not set again stays down: Began and Moved become Stationary, Ended and Canceled ones are gone.
		internal static void EndFrame() {
			foreach (State s in keys.Values) s.down = s.up = false;
			foreach (State s in buttons.Values) s.down = s.up = false;
			current = Array.FindAll(current, t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
			for (int i = 0; i < current.Length; i++) {
				current[i].phase = TouchPhase.Stationary;
				current[i].deltaPosition = Vector2.zero;
			}
		}

		// Host side (Host.Reset): no keys, axes or touches.
		internal static void Clear() {
			keys.Clear();
			buttons.Clear();
			current = new Touch[0];
		}
	}
}
