// Stand-in for the Android Native plug-in's UnionAssets.FLE event dispatcher (CEvent, EventDispatcher).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public object data;

		public CEvent(object data)
		{
			this.data = data;
		}
	}

	public class EventDispatcher : MonoBehaviour
	{
		private Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

		public void addEventListener(string eventName, Action handler) { Add(eventName, handler); }
		public void addEventListener(string eventName, Action<CEvent> handler) { Add(eventName, handler); }
		public void removeEventListener(string eventName, Action handler) { Remove(eventName, handler); }
		public void removeEventListener(string eventName, Action<CEvent> handler) { Remove(eventName, handler); }

		public void dispatch(string eventName, object data = null)
		{
			List<Delegate> list;
			if (!listeners.TryGetValue(eventName, out list))
			{
				return;
			}
			CEvent e = new CEvent(data);
			foreach (Delegate d in list.ToArray())
			{
				if (d is Action a)
				{
					a();
				}
				else
				{
					((Action<CEvent>)d)(e);
				}
			}
		}

		private void Add(string eventName, Delegate handler)
		{
			List<Delegate> list;
			if (!listeners.TryGetValue(eventName, out list))
			{
				listeners[eventName] = list = new List<Delegate>();
			}
			list.Add(handler);
		}

		private void Remove(string eventName, Delegate handler)
		{
			List<Delegate> list;
			if (listeners.TryGetValue(eventName, out list))
			{
				list.Remove(handler);
			}
		}
	}
}
