// Stand-in for the Android Native plug-in's AndroidNotificationManager: local notifications are recorded, nothing is shown.
using System.Collections.Generic;

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	public class Notification
	{
		public int id;
		public string title;
		public string message;
		public int delaySeconds;
		public bool cancelled;
	}

	public List<Notification> Scheduled = new List<Notification>();
	public List<Notification> Cancelled = new List<Notification>();
	private int lastId;

	public List<Notification> Pending
	{
		get { return Scheduled.FindAll(n => !n.cancelled); }
	}

	/// <summary>
	/// The delay is only stored and nothing fires after it, unlike the plug-in, which posts the
	/// notification.
	/// </summary>
	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		Notification n = new Notification { id = ++lastId, title = title, message = message, delaySeconds = seconds };
		Scheduled.Add(n);
		UnityEngine.Debug.Log("Notification scheduled in " + seconds + " s: " + title);
		return n.id;
	}

	public void CancelAllLocalNotifications()
	{
		foreach (Notification n in Pending)
		{
			n.cancelled = true;
			Cancelled.Add(n);
			UnityEngine.Debug.Log("Notification cancelled: " + n.title);
		}
	}
}
