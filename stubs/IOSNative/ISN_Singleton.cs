// Stand-in for the iOS Native plug-in's ISN_Singleton<T>: one live component per type, made on a kept GameObject when missing or destroyed.
using UnityEngine;

public abstract class ISN_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance
	{
		get { return SA_Singleton<T>.instance; }
	}
}
