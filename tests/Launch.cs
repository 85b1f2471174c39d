// Test helpers: each test starts the game as a new launch of the app, on its own device data.
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Launch
{
	// A new launch on the device whose data is in dataPath (a fresh device when null); returns the data folder.
	public static string Game(string scene = GameSetup.EntryScene, float seconds = 3, string dataPath = null, Action beforeLoad = null)
	{
		dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "billiards-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		GameSetup.Setup(dataPath);
		beforeLoad?.Invoke();
		Application.LoadLevel(scene);
		Engine.RunSeconds(seconds);
		return dataPath;
	}

	// The first active text under an object found by path from the root objects, e.g. "Canvas/LevelHud/Hits/Value".
	public static string Text(string path)
	{
		return Find(path).GetComponent<Text>().text;
	}

	public static GameObject Find(string path)
	{
		GameObject found = GameObject.Find(path);
		Assert.True(found != null, "no object at " + path);
		return found;
	}

	public static T One<T>() where T : UnityEngine.Object
	{
		T found = UnityEngine.Object.FindObjectOfType<T>();
		Assert.True(found != null, "no " + typeof(T).Name);
		return found;
	}

	// Presses on the table and turns the pointer around the cue ball until the cue points along dir.
	public static void Aim(Vector3 dir)
	{
		CueBall cue = One<CueBall>();
		Vector3 d = cue.GetCurrentDirection();
		float angle = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
		Input.SetMouse(Pointer(cue, angle), pressed: true);
		Engine.Step();
		for (int i = 0; i < 3000 && Vector3.Angle(cue.GetCurrentDirection(), dir) > 0.1f; i++)
		{
			angle += Mathf.Sign(Vector3.Cross(cue.GetCurrentDirection(), dir).y) * Mathf.Clamp(Vector3.Angle(cue.GetCurrentDirection(), dir), 0.15f, 0.5f);
			Input.SetMouse(Pointer(cue, angle));
			Engine.Step();
		}
		Input.SetMouse(Input.mousePosition, released: true);
		Engine.Step();
	}

	static Vector3 Pointer(CueBall cue, float angle)
	{
		return Camera.main.WorldToScreenPoint(cue.transform.position + Quaternion.Euler(0, angle, 0) * Vector3.forward * 40);
	}

	// Drags the power stick down by a share of its full travel and lets it go, as the host's drag input does.
	public static void Shoot(float share)
	{
		DragArea stick = One<PowerController>().GetComponent<DragArea>();
		float travel = stick.transform.parent.GetComponent<RectTransform>().rect.height * 0.85f;
		Input.SetMouse(new Vector3(600, 1000, 0));
		stick.begin.Invoke();
		Input.SetMouse(new Vector3(600, 1000 - share * travel, 0));
		stick.drag.Invoke();
		stick.end.Invoke();
	}

	// A player's tap, as the host's click gives it: a shown button's onClick or a toggle's flip, only while it takes clicks.
	public static void Tap(Component control)
	{
		Selectable target = control.GetComponent<Selectable>();
		Assert.True(target.gameObject.activeInHierarchy && target.interactable, control.name + " takes no tap");
		if (target is Toggle toggle)
			toggle.isOn = !toggle.isOn;
		else
			((Button)target).onClick.Invoke();
	}

	public static void Tap(string path)
	{
		Tap(Find(path).transform);
	}

	// Taps a level's point on the map, then the start popup's play button.
	public static void StartLevel(int id)
	{
		Tap(UnityEngine.Object.FindObjectsOfType<MapPoint>().Single(p => p.LevelToPlay.Id == id).transform.Find("EnabledState/Button"));
		Tap("Canvas/StartLevelPopup/Container/PlayLevel");
	}

	// Saved progress: the first `levels` levels of the first package finished with that score.
	public static void Finished(int levels, int score)
	{
		JSONClass packages = new JSONClass();
		for (int i = 0; i < levels; i++)
		{
			packages["0"][i.ToString()]["status"].AsBool = true;
			packages["0"][i.ToString()]["score"].AsInt = score;
		}
		SPersistanceManager.Instance.Persist(PersistanceConstants.LEVELS_PACKAGES, (JSONNode)packages);
	}

	public static void NoErrors()
	{
		Assert.True(Debug.ErrorCount == 0, string.Join("\n", Debug.Lines.Where(l => l.StartsWith("[Error]") || l.StartsWith("[Exception]"))));
	}
}
