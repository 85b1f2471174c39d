// Stand-in for Unity's Input (UnityEngine): mouse, "Fire1", keys and touches set by the host or a test for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static bool held, down, up;
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static Touch[] frameTouches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }

		// The host or a test: the pointer moves to pos; down/up press or release the left button (and "Fire1") for the next frame.
		public static void SetMouse(Vector3 position, bool pressed = false, bool released = false)
		{
			mousePosition = position;
			if (pressed) { down = true; held = true; }
			if (released) { up = true; held = false; }
		}

		public static void PressKey(KeyCode key) { keysDown.Add(key); }
		public static void SetTouches(params Touch[] touches) { frameTouches = touches; }

		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && down; }
		public static bool GetButtonUp(string buttonName) { return buttonName == "Fire1" && up; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }

		internal static void EndFrame()
		{
			down = up = false;
			keysDown.Clear();
			frameTouches = new Touch[0];
		}

		internal static void Reset()
		{
			EndFrame();
			held = false;
			mousePosition = new Vector3(0f, 0f, 0f);
		}
	}
}
