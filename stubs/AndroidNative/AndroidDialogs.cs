// Stand-in for the Android Native plug-in's native popups (AndroidDialog, AndroidMessage), activity results and SA_StatusBar: popups are recorded; tests answer them.
using System;
using System.Collections.Generic;

public enum AndroidDialogResult
{
	YES,
	NO,
	CLOSED
}

public class AndroidDialog
{
	private static List<AndroidDialog> shown;
	public static List<AndroidDialog> Shown
	{
		get { return shown ?? (shown = new List<AndroidDialog>()); }
	}

	public string title;
	public string message;
	public string yes;
	public string no;
	public Action<AndroidDialogResult> OnComplete;

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		AndroidDialog dialog = new AndroidDialog { title = title, message = message, yes = yes, no = no };
		Shown.Add(dialog);
		return dialog;
	}

	public void Complete(AndroidDialogResult result)
	{
		if (OnComplete != null)
		{
			OnComplete(result);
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
	public Action OnComplete;

	public static AndroidMessage Create(string title, string message)
	{
		AndroidMessage popup = new AndroidMessage { title = title, message = message };
		Shown.Add(popup);
		return popup;
	}

	public void Complete()
	{
		if (OnComplete != null)
		{
			OnComplete();
		}
	}
}

public class AndroidActivityResult
{
	public bool IsSucceeded;
	public bool IsFailed { get { return !IsSucceeded; } }

	public AndroidActivityResult(bool succeeded)
	{
		IsSucceeded = succeeded;
	}
}

public static class SA_StatusBar
{
	public static string text;
}
