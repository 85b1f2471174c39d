// Host start: dotnet run --project host -- [SCENE] [SECONDS]; loads SCENE and runs frames in real time, with player input from stdin.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
	static int waitFrames, slideFrames;
	static Vector3 slideFrom, slideTo;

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
		// Player input arrives as lines on stdin, like a device's; none when stdin is empty.
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Enqueue(line); }) { IsBackground = true }.Start();
		Application.LoadLevel(scene);
		string shown = null;
		for (int frame = 0; frame < Mathf.RoundToInt(seconds / 0.02f) && !Engine.QuitRequested; frame++)
		{
			if (shown != Application.loadedLevelName)
			{
				shown = Application.loadedLevelName;
				Debug.Log("Host: scene " + shown + (shown == GameSetup.LevelScene && LevelGameObject.Level != null ? ", " + LevelGameObject.Level.GetDisplayNumber() : ""));
			}
			ApplyInput();
			Engine.Step();
			Thread.Sleep(20);
		}
		string popup = BasePopup.OpenedPopup != null ? ", " + BasePopup.OpenedPopup.name + " open" : "";
		Debug.Log("Host: stopped in " + Application.loadedLevelName + popup + ", " + Debug.ErrorCount + " errors logged");
		return Debug.ErrorCount == 0 ? 0 : 1;
	}

	// One command per frame (README, Commands): wait, mouse (a move slides over a second), key, click a button, drag the power stick.
	static void ApplyInput()
	{
		string line;
		if (slideFrames > 0)
		{
			slideFrames--;
			Input.SetMouse(Vector3.Lerp(slideTo, slideFrom, slideFrames / 50f));
			return;
		}
		if (waitFrames > 0)
		{
			waitFrames--;
			return;
		}
		if (!commands.TryDequeue(out line) || line.Trim().Length == 0)
			return;
		Debug.Log("Host: input " + line);
		string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			if (a[0] == "wait")
				waitFrames = Mathf.RoundToInt(Number(a[1]) / 0.02f);
			else if (a[0] == "mouse" && a.Length > 3)
				Input.SetMouse(new Vector3(Number(a[1]), Number(a[2])), a[3] == "down", a[3] == "up");
			else if (a[0] == "mouse")
			{
				slideFrom = Input.mousePosition;
				slideTo = new Vector3(Number(a[1]), Number(a[2]));
				slideFrames = 50;
				ApplyInput();
			}
			else if (a[0] == "key")
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
			else if (a[0] == "click")
			{
				// A tap on the button: its onClick, as the EventSystem sends it, while it takes clicks.
				Button button = GameObject.Find(a[1]).GetComponent<Button>();
				if (button.interactable)
					button.onClick.Invoke();
			}
			else if (a[0] == "drag")
			{
				// What the stick's EventTrigger calls on begin-drag, drag and end-drag.
				PowerController stick = GameObject.Find(a[1]).GetComponent<PowerController>();
				Vector3 start = Input.mousePosition;
				stick.OnStartDrag();
				Input.SetMouse(start + new Vector3(0, Number(a[2])));
				stick.OnDrag();
				stick.OnRelease();
			}
			else
				Debug.LogWarning("Host: unknown input " + line);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Host: cannot apply " + line + ": " + e.Message);
		}
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
