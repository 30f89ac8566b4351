// Stand-in for the Unity engine's input: keys, mouse, touches, acceleration and the on-screen
// keyboard, fed by the player program (or a test) between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), queued = new HashSet<KeyCode>();
		static bool mouseHeld;
		public static List<Touch> Touches = new List<Touch>();
		public static Vector3 mousePosition;
		public static Vector3 acceleration = new Vector3(0f, 0f, -1f);
		public static bool mousePresent = true;

		// Feed: a key pressed for the next frame, and the mouse button.
		public static void PressKey(KeyCode key) { queued.Add(key); }
		public static void SetMouseButton(bool pressed) { mouseHeld = pressed; }

		internal static void beginFrame() {
			down.Clear();
			foreach (var k in queued) { down.Add(k); }
			queued.Clear();
		}
		internal static void endFrame() { down.Clear(); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// Reads the same set as GetKeyDown here, so a key counts as held only in the frame after
		/// PressKey; Unity's GetKey stays true for every frame the key is down.
		/// </summary>
		public static bool GetKey(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// Only button 0 can ever be held in this stub, while Unity also reports the right and
		/// middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static int touchCount { get { return Touches.Count; } }
		public static Touch GetTouch(int index) { return Touches[index]; }
	}

	// The keyboard the game opens; the player program finishes or cancels it.
	public sealed class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard Current { get; private set; }
		public string text;
		public bool done, wasCanceled;
		bool isActive = true;
		public bool active { get { return isActive; } set { isActive = value; if (!value && Current == this) { Current = null; } } }

		public static TouchScreenKeyboard Open(string text) {
			Debug.Log("TouchScreenKeyboard opened");
			return Current = new TouchScreenKeyboard { text = text };
		}
		public void Finish(string typed) { text = typed; done = true; }
		public void Cancel() { wasCanceled = true; }
	}
}
