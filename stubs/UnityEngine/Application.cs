// Stand-in for Unity's Application (UnityEngine): loaded level, scene loads through the Engine, Quit, platform, data path.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer,
		Android
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static RuntimePlatform platform { get; set; }
		public static string persistentDataPath { get; private set; }

		internal static void Reset(string dataPath)
		{
			loadedLevel = -1;
			loadedLevelName = "";
			// HOST_PLATFORM=IPhonePlayer makes the device an iPhone; any other device is an Android one.
			platform = Environment.GetEnvironmentVariable("HOST_PLATFORM") == "IPhonePlayer" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
			persistentDataPath = dataPath;
			Directory.CreateDirectory(dataPath);
		}

		// Inside a frame the load happens at the end of the frame, as in Unity; outside one (host start) right away.
		public static void LoadLevel(int index) { Engine.RequestLoad(null, index); }
		public static void LoadLevel(string name) { Engine.RequestLoad(name, -1); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoad(null, index); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, -1); }

		public static void Quit() { Engine.QuitRequested = true; }

	}
}
