// Host start: dotnet run --project host -- [SCENE] [SECONDS]; loads SCENE and runs frames in real time.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : GameSetup.EntryScene;
		float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 10f;
		string dataPath = Environment.GetEnvironmentVariable("HOST_DATA");
		if (string.IsNullOrEmpty(dataPath))
			dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".billiards-host");
		Directory.CreateDirectory(dataPath);

		GameSetup.Setup(dataPath);
		Debug.Log("Host: data in " + dataPath + ", loading " + scene + " for " + seconds + " s");
		Application.LoadLevel(scene);
		string shown = null;
		for (int frame = 0; frame < Mathf.RoundToInt(seconds / 0.02f) && !Engine.QuitRequested; frame++)
		{
			if (shown != Application.loadedLevelName)
			{
				shown = Application.loadedLevelName;
				Debug.Log("Host: scene " + shown + (shown == GameSetup.LevelScene && LevelGameObject.Level != null ? ", " + LevelGameObject.Level.GetDisplayNumber() : ""));
			}
			Engine.Step();
			Thread.Sleep(20);
		}
		Debug.Log("Host: stopped in " + Application.loadedLevelName + ", " + Debug.ErrorCount + " errors logged");
		return Debug.ErrorCount == 0 ? 0 : 1;
	}
}
