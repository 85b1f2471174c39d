// Host start: dotnet run --project host -- [SCENE] [SECONDS]; loads SCENE and runs frames in real time, with player input from stdin.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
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
		for (int frame = 0; frame < Mathf.RoundToInt(seconds / Time.deltaTime) && !Engine.QuitRequested; frame++)
		{
			if (shown != Application.loadedLevelName)
			{
				shown = Application.loadedLevelName;
				Debug.Log("Host: scene " + shown + (shown == GameSetup.LevelScene && LevelGameObject.Level != null ? ", " + LevelGameObject.Level.GetDisplayNumber() : ""));
			}
			Engine.Step(ApplyInput);
			Thread.Sleep(20);
		}
		string popup = BasePopup.OpenedPopup != null ? ", " + BasePopup.OpenedPopup.name + " open" : "";
		Debug.Log("Host: stopped in " + Application.loadedLevelName + popup + ", " + Debug.ErrorCount + " errors logged");
		return Debug.ErrorCount == 0 ? 0 : 1;
	}

	// One command per frame (README, Commands): wait, mouse (a move slides over a second), key, click a button or toggle,
	// drag a drag area, type into a field, set a slider, background/foreground, show.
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
				waitFrames = Mathf.RoundToInt(Number(a[1]) / Time.deltaTime);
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
				// A tap: a button's onClick or a toggle's flip, as the EventSystem sends them, while it takes clicks.
				Selectable control = Named(a[1], a.Length > 2 ? int.Parse(a[2]) : 0).GetComponent<Selectable>();
				if (!control.interactable)
					Debug.Log("Host: " + a[1] + " takes no tap now");
				else if (control is Toggle toggle)
					toggle.isOn = !toggle.isOn;
				else
					((Button)control).onClick.Invoke();
			}
			else if (a[0] == "drag")
			{
				// What the drag area's event trigger calls: begin, drag to the point (or by DY from the pointer), end.
				DragArea area = Named(a[1], 0).GetComponent<DragArea>();
				Vector3 to = a.Length > 3 ? new Vector3(Number(a[2]), Number(a[3])) : Input.mousePosition + new Vector3(0, Number(a[2]));
				area.begin.Invoke();
				Input.SetMouse(to);
				area.drag.Invoke();
				area.end.Invoke();
			}
			else if (a[0] == "type")
			{
				InputField field = Named(a[1], 0).GetComponent<InputField>();
				field.text = string.Join(" ", a, 2, a.Length - 2);
				field.onEndEdit.Invoke(field.text);
			}
			else if (a[0] == "slider")
				Named(a[1], 0).GetComponent<Slider>().value = Number(a[2]);
			else if (a[0] == "background" || a[0] == "foreground")
				Engine.Pause(a[0] == "background");
			else if (a[0] == "show")
				Show(a.Length > 1 ? a[1] : null);
			else
				Debug.LogWarning("Host: unknown input " + line);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Host: cannot apply " + line + ": " + e.Message);
		}
	}

	// The index-th (from 0) active object called name, or whose path ends with name ("StartLevelPopup/Container/PlayLevel");
	// those on the open popup, which covers the screen, first.
	static GameObject Named(string name, int index)
	{
		string popup = BasePopup.OpenedPopup != null ? PathOf(BasePopup.OpenedPopup.transform) + "/" : "/";
		GameObject[] found = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(go => ("/" + PathOf(go.transform)).EndsWith("/" + name))
			.OrderBy(go => PathOf(go.transform).StartsWith(popup) ? 0 : 1).ToArray();
		if (index >= found.Length)
			throw new ArgumentException(found.Length + " shown called " + name);
		return found[index];
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	// What the screen holds: the open popup, the buttons on it, the balls on the table, then the pictures, texts and scroll lists shown, those whose path holds name, else those
	// on the open popup (else all texts); the texts at one path on one line.
	static void Show(string name)
	{
		BasePopup popup = BasePopup.OpenedPopup;
		bool open = popup != null;
		string under = name ?? (open ? PathOf(popup.transform) + "/" : null);
		Debug.Log("Host: screen " + Application.loadedLevelName + ", " + (open ? popup.name + " open" : "no popup open"));
		if (under != null)
			Debug.Log("Host:   pictures: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Image>()
				.Where(i => i.enabled && i.GetComponent<Selectable>() == null && PathOf(i.transform).Contains(under)).Select(i => i.name)));
		// The buttons a user can tap: on the open popup, else on the landing view while it is up.
		GameObject over = open ? popup.gameObject : GameObject.FindGameObjectWithTag("LandingView");
		Selectable[] buttons = over != null ? over.GetComponentsInChildren<Selectable>() : new Selectable[0];
		if (buttons.Length > 0)
			Debug.Log("Host:   buttons: " + string.Join(" ", buttons.Select(b => b.name)));
		// The table: the balls on it, where they are and how they spin.
		GameObject[] balls = GameObject.FindGameObjectsWithTag("Cue").Concat(GameObject.FindGameObjectsWithTag("Ball")).ToArray();
		if (balls.Length > 0)
			Debug.Log("Host:   balls: " + string.Join(" ", balls.Select(b => b.name + " " + b.transform.position + " spin " + b.GetComponent<Rigidbody>().angularVelocity)));
		foreach (IGrouping<string, Text> texts in UnityEngine.Object.FindObjectsOfType<Text>()
			.Where(t => t.enabled && t.text.Length > 0 && PathOf(t.transform).Contains(under ?? "")).GroupBy(t => PathOf(t.transform)))
			Debug.Log("Host:   " + texts.Key + ": " + string.Join(", ", texts.Select(t => t.text)));
		// Where each scroll list is scrolled to: its content's position.
		foreach (ScrollRect scroll in UnityEngine.Object.FindObjectsOfType<ScrollRect>().Where(s => PathOf(s.transform).Contains(under ?? "")))
			Debug.Log("Host:   " + PathOf(scroll.content) + " at " + scroll.content.anchoredPosition);
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
