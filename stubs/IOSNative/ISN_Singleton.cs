// Stand-in for the iOS Native plug-in's ISN_Singleton<T>: one live component per type, made on a kept GameObject when missing or destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ISN_SingletonBase : MonoBehaviour
{
	private static Dictionary<Type, MonoBehaviour> instances;

	protected static T Get<T>() where T : MonoBehaviour
	{
		if (instances == null)
		{
			instances = new Dictionary<Type, MonoBehaviour>();
		}
		MonoBehaviour found;
		if (!instances.TryGetValue(typeof(T), out found) || found == null)
		{
			GameObject go = new GameObject(typeof(T).Name);
			DontDestroyOnLoad(go);
			found = go.AddComponent<T>();
			instances[typeof(T)] = found;
		}
		return (T)found;
	}
}

public abstract class ISN_Singleton<T> : ISN_SingletonBase where T : MonoBehaviour
{
	public static T Instance
	{
		get { return Get<T>(); }
	}
}
