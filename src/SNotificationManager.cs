using UnityEngine;

/// <summary>
/// handles local notifications on the native Android app
/// 
/// Constants:
/// 1- Notifications times and Texts
///     Keep the code neet and clean by centeralizing texts and times for reminders
/// 
/// Methods:
/// 1- Init (Tested)
///     Removes any scheduled notification to avoid any overlapping.
///     
/// 2- SetNotification (Tested)
///     Schedule notification to show in the notification bar.
///     <param name="time">Delay, raised to the configured threshold if shorter</param>
///     
/// 3- RequestNotificationsPerm
///     Does nothing on Android.
/// </summary>
public class SNotificationManager {
	/// 
	/// It's a singelton, you can call on it via the instance
	/// 
	static readonly SNotificationManager instance = new SNotificationManager();

    public SNotificationManager()
    {
    }

    /// 
    /// There is only one shared instance you can access it via:
    ///  SNotificationManager.Instance
    /// 
    public static SNotificationManager Instance
    {
        get
        {
            return instance;
        }
    }
	public static  void Init() {
		SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();
	}
		
	public static void SetNotification(string title, string text, int time) {
        int threshold = (int)GameProperties.GameConfiguration[GameProperties.NOTIFICATION_TIME_THRESHOLD];
        if(time < threshold)
        {
            time = threshold;
        }

		SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification(title, text, time);
	}

	public static void RequestNotificationsPerm() {
    }

}
