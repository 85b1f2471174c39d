// Stand-in for the Android Native plug-in's SA_Singleton<T>: one live component per type, made on a kept GameObject when missing or destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

public abstract class SA_SingletonBase : EventDispatcher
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

public abstract class SA_Singleton<T> : SA_SingletonBase where T : MonoBehaviour
{
	public static T instance
	{
		get { return Get<T>(); }
	}
}
