// Stand-in for Unity's Input (UnityEngine): mouse, "Fire1" and keys set by the host or a test for one frame; no touches.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public struct Touch
	{
		public int fingerId { get; set; }
	}

	public static class Input
	{
		private static bool down, up;
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }

		// The host or a test: the pointer moves to pos; down/up press or release the left button (and "Fire1") for the next frame.
		public static void SetMouse(Vector3 position, bool pressed = false, bool released = false)
		{
			mousePosition = position;
			if (pressed) down = true;
			if (released) up = true;
		}

		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && down; }
		public static bool GetButtonUp(string buttonName) { return buttonName == "Fire1" && up; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		// No touch screen here: the pointer is the mouse.
		public static Touch[] touches { get { return new Touch[0]; } }

		internal static void EndFrame()
		{
			down = up = false;
			keysDown.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			mousePosition = new Vector3(0f, 0f, 0f);
		}
	}
}
