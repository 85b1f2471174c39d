// Stand-in for the Android Native plug-in's native popups (AndroidDialog, AndroidMessage), activity results and SA_StatusBar: popups
// are logged; a dialog is an "AndroidDialog" object kept over scene loads with a button per answer (named by its label), so the host's
// `click AndroidDialog/<label>` answers it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum AndroidDialogResult
{
	YES,
	NO
}

public class AndroidDialog
{
	public Action<AndroidDialogResult> OnComplete;

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		Debug.Log("AndroidDialog: " + title + ": " + message + " [" + yes + "] [" + no + "]");
		AndroidDialog dialog = new AndroidDialog();
		Prompt.Show("AndroidDialog", new[] { yes, no }, label =>
		{
			if (dialog.OnComplete != null) dialog.OnComplete(label == yes ? AndroidDialogResult.YES : AndroidDialogResult.NO);
		});
		return dialog;
	}
}

// A system prompt as the host sees it (also Game Center's invitation): an object kept over scene loads with a button per answer,
// named by its label; a click removes it and gives the label.
internal static class Prompt
{
	public static void Show(string name, string[] labels, Action<string> answered)
	{
		GameObject shown = new GameObject(name);
		UnityEngine.Object.DontDestroyOnLoad(shown);
		foreach (string label in labels)
		{
			GameObject button = new GameObject(label);
			button.transform.SetParent(shown.transform);
			button.AddComponent<Button>().onClick.AddListener(() =>
			{
				UnityEngine.Object.Destroy(shown);
				answered(label);
			});
		}
	}
}

public class AndroidMessage
{
	private static List<AndroidMessage> shown;
	public static List<AndroidMessage> Shown
	{
		get { return shown ?? (shown = new List<AndroidMessage>()); }
	}

	public string title;
	public string message;

	public static AndroidMessage Create(string title, string message)
	{
		Debug.Log("AndroidMessage: " + title + ": " + message);
		AndroidMessage popup = new AndroidMessage { title = title, message = message };
		Shown.Add(popup);
		return popup;
	}
}

public class AndroidActivityResult
{
	public bool IsSucceeded;

	public AndroidActivityResult(bool succeeded)
	{
		IsSucceeded = succeeded;
	}
}

public static class SA_StatusBar
{
	public static string text;
}
