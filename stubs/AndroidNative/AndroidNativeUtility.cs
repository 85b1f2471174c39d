// Stand-in for the Android Native plug-in's AndroidNativeUtility: the device id, derived from the app's data folder so it is stable per device.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class AndroidNativeUtility : SA_Singleton<AndroidNativeUtility>
{
	public static Action<string> OnAndroidIdLoaded;

	public static string DeviceId
	{
		get
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath ?? string.Empty));
			return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
		}
	}

	public void LoadAndroidId()
	{
		if (OnAndroidIdLoaded != null)
		{
			OnAndroidIdLoaded(DeviceId);
		}
	}
}
