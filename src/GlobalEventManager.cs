/*
 * Global publish-subscribe hub keyed by the GlobalEvent enum. Each event owns one slot in a static
 * delegate array, and its listeners are combined into that slot's multicast delegate. Broadcasts
 * invoke the delegate with up to three typed arguments, either at once or as a coroutine after a
 * series of yield instructions. Every add and remove first checks that the handler's delegate type
 * matches the type already stored, and every broadcast checks it again, throwing ListenerException
 * or BroadcastException on a mismatch. Cleanup drops all listeners except those of events marked
 * permanent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal static class GlobalEventManager
{
	public class ListenerException : Exception
	{
		public ListenerException(string msg) : base(msg)
		{
		}
	}

	public class BroadcastException : Exception
	{
		public BroadcastException(string msg) : base(msg)
		{
		}
	}

	/// <summary>
	/// This is set from the count of GlobalEvent names, and slots are indexed by casting an event
	/// to int, so the enum values must run from 0 to this count minus one.
	/// </summary>
	public static int NumberOfGlobalEvents;
	static Delegate[] globalEvents;
	/// <summary>
	/// Ids of events whose listeners survive Cleanup; MarkAsPermanent adds each id at most once.
	/// </summary>
	public static List<int> permanentGlobalEvents = new List<int>();

	static GlobalEventManager(){
		NumberOfGlobalEvents = Enum.GetNames (typeof(GlobalEvent)).Length;
		globalEvents = new Delegate[NumberOfGlobalEvents];
	}

	/// <summary>
	/// Its body is empty; calling it only runs the static constructor if that has not run yet.
	/// </summary>
	public static void Initialize()
	{
	}

	/// <summary>
	/// Marks a certain global event as permanent so the broadcasting of the event won't
	/// affect it.
	/// </summary>
	public static void MarkAsPermanent(GlobalEvent eventName)
	{
		int eventId = (int)eventName;
		if (!permanentGlobalEvents.Contains(eventId))
			permanentGlobalEvents.Add(eventId);
	}

	public static void Cleanup()
	{
		// Every slot starts empty, so any event not copied in below loses all its listeners.
		Delegate[] newGlobalEvents = new Delegate[NumberOfGlobalEvents];

		foreach (var eventId in permanentGlobalEvents)
			newGlobalEvents[eventId] = globalEvents[eventId];

		globalEvents = newGlobalEvents;
	}

	public static void PrintGlobalEventTable()
	{
		Debug.Log("MESSENGER PrintGlobalEventsTable ===");
		Debug.Log("\n");

		for (int i = 0; i < globalEvents.Length; i++)
		{
				// A null slot prints as an empty delegate type; otherwise the delegate's runtime
				// type, such as System.Action, is shown.
				Debug.Log("Event Name: " + (GlobalEvent)i + "  ||  Delegate Type: " + globalEvents[i]);
		}

		Debug.Log("\n");
	}

	/// <summary>
	/// Check for uncompatible cast before a listener is added
	/// </summary>
	public static void OnListenerAdding (int eventID, Delegate listenerBeingAdded)
	{
		Delegate eventDelegate = globalEvents [eventID];

		// An empty slot accepts any signature, so the first listener fixes the event's type. The
		// type stays fixed until the slot becomes null again after its last listener is removed.
		if (eventDelegate != null && eventDelegate.GetType() != listenerBeingAdded.GetType())
		{
			throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", (GlobalEvent)eventID, eventDelegate.GetType().Name, listenerBeingAdded.GetType().Name));
		}
	}

	/// <summary>
	/// Check for uncompatible cast before a listener is removed
	/// </summary>
	public static void OnListenerRemoving (int eventID, Delegate listenerBeingRemoved)
	{
		Delegate eventDelegate = globalEvents [eventID];

		// Removing from an event with no listeners throws instead of being ignored, so each
		// RemoveListener must pair with an earlier AddListener.
		if (eventDelegate == null)
		{
			throw new ListenerException(string.Format("Attempting to remove listener with for event type \"{0}\" but current listener is null.", (GlobalEvent)eventID));
		}

		if (eventDelegate.GetType() != listenerBeingRemoved.GetType())
		{
			throw new ListenerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", (GlobalEvent)eventID, eventDelegate.GetType().Name, listenerBeingRemoved.GetType().Name));
		}
	}

	/// <summary>
	/// Add/Remove listeners with different number of parameters
	/// </summary>
	public static void AddListener (GlobalEvent eventName, Action handler)
	{
		int eventId = (int)eventName;
		OnListenerAdding (eventId, handler);
		// Casting null to Action gives null, and null plus the handler gives the handler alone, so
		// the first add needs no special case. Adding the same handler twice keeps two entries,
		// and it then runs twice per broadcast.
		globalEvents [eventId] = (Action)globalEvents [eventId] + handler;
	}

	public static void AddListener<T> (GlobalEvent eventName, Action<T> handler)
	{
		int eventId = (int)eventName;
		OnListenerAdding (eventId, handler);
		globalEvents [eventId] = (Action<T>)globalEvents [eventId] + handler;
	}

	public static void AddListener<T, U> (GlobalEvent eventName, Action<T, U> handler)
	{
		int eventId = (int)eventName;
		OnListenerAdding (eventId, handler);
		globalEvents [eventId] = (Action<T, U>)globalEvents [eventId] + handler;
	}


	public static void AddListener<T, U, V> (GlobalEvent eventName, Action<T, U, V> handler)
	{
		int eventId = (int)eventName;
		OnListenerAdding (eventId, handler);
		globalEvents [eventId] = (Action<T, U, V>)globalEvents [eventId] + handler;
	}

	public static void RemoveListener (GlobalEvent eventName, Action handler)
	{
		int eventId = (int)eventName;
		OnListenerRemoving (eventId, handler);
		// Subtraction removes the last matching entry. A handler that is not present leaves the
		// slot unchanged, and removing the last entry sets the slot back to null.
		globalEvents [eventId] = (Action)globalEvents [eventId] - handler;
	}

	public static void RemoveListener<T> (GlobalEvent eventName, Action<T> handler)
	{
		int eventId = (int)eventName;
		OnListenerRemoving(eventId, handler);
		globalEvents [eventId] = (Action<T>)globalEvents [eventId] - handler;
	}

	public static void RemoveListener<T, U> (GlobalEvent eventName, Action<T, U> handler)
	{
		int eventId = (int)eventName;
		OnListenerRemoving (eventId, handler);
		globalEvents [eventId] = (Action<T, U>)globalEvents [eventId] - handler;
	}

	public static void RemoveListener<T, U, V> (GlobalEvent eventName, Action<T, U, V> handler)
	{
		int eventId = (int)eventName;
		OnListenerRemoving (eventId, handler);
		globalEvents [eventId] = (Action<T, U, V>)globalEvents [eventId] - handler;
	}

	public static BroadcastException CreateBroadcastSignatureException (int eventID)
	{
		return new BroadcastException (string.Format ("Broadcasting message for event \"{0}\" but listeners have a different signature than the broadcaster.", (GlobalEvent)eventID));
	}

	/// <summary>
	/// Event Broadcast for different cast of parameters
	/// </summary>
	public static void Broadcast (GlobalEvent eventName)
	{
		int eventId = (int)eventName;

		Delegate eventDelegate = globalEvents [eventId];

		// An event with no listeners is broadcast silently.
		if (eventDelegate != null)
		{
			var broadcastEvent = eventDelegate as Action;

			if (broadcastEvent != null)
			{
				broadcastEvent ();
			}
			else 
			{
				// This is reached when the stored delegate is not a plain Action, for example when
				// the listeners take a parameter.
				throw CreateBroadcastSignatureException (eventId);
			}
		}
	}

	public static void Broadcast<T> (GlobalEvent eventName, T arg1)
	{
		int eventId = (int)eventName;

		Delegate eventDelegate = globalEvents [eventId];

		if (eventDelegate != null)
		{
			var broadcastEvent = eventDelegate as Action<T>;

			if (broadcastEvent != null)
			{
				broadcastEvent (arg1);
			} else {
				throw CreateBroadcastSignatureException (eventId);
			}
		}
	}

	public static void Broadcast<T, U> (GlobalEvent eventName, T arg1, U arg2)
	{
		int eventId = (int)eventName;

		Delegate eventDelegate = globalEvents [eventId];

		if (eventDelegate != null)
		{
			var broadcastEvent = eventDelegate as Action<T, U>;

			if (broadcastEvent != null)
			{
				broadcastEvent (arg1, arg2);
			} else {
				throw CreateBroadcastSignatureException (eventId);
			}
		}
	}

	public static void Broadcast<T, U, V> (GlobalEvent eventName, T arg1, U arg2, V arg3)
	{
		int eventId = (int)eventName;

		Delegate eventDelegate = globalEvents [eventId];

		if (eventDelegate != null)
		{
			var broadcastEvent = eventDelegate as Action<T, U, V>;

			if (broadcastEvent != null)
			{
				broadcastEvent (arg1, arg2, arg3);
			} else {
				throw CreateBroadcastSignatureException (eventId);
			}
		}
	}

	/// <summary>
	/// Event broadcast with instructions. There are different parameters cast for the broadcast events as well
	/// </summary>
	public static IEnumerator Broadcast (GlobalEvent eventName, YieldInstruction[] delayInstrunctions)
	{
		// As an iterator, none of this body runs until the returned enumerator is first advanced,
		// for example by StartCoroutine. The delegate is captured then, before the delays, so
		// listeners added or removed while waiting are not reached. A signature mismatch throws
		// before any delay.
		Debug.Log("Before yielding");
		int eventID = (int)eventName;
		Delegate tempDel = globalEvents[eventID];

		if (tempDel != null) {
			var broadcastEvent = tempDel as Action;

			if (broadcastEvent != null) {
				foreach (var instruction in delayInstrunctions) {
					// The instructions are yielded in order, one after another, and the listeners
					// are called once after the last one.
					yield return instruction;
				}

				broadcastEvent ();
			} else {
				throw CreateBroadcastSignatureException (eventID);
			}
		}
	}

	public static IEnumerator Broadcast<T> (GlobalEvent eventName, T arg1, YieldInstruction[] delayInstrunctions)
	{
		int eventID = (int)eventName;
		Delegate tempDel = globalEvents[eventID];

		if (tempDel != null) {
			// This follows the same capture-then-wait flow as the version without arguments,
			// holding the argument until the delays finish.
			var broadcastEvent = tempDel as Action<T>;

			if (broadcastEvent != null) {
				foreach (var instruction in delayInstrunctions) {
					yield return instruction;
				}

				broadcastEvent (arg1);
			} else {
				throw CreateBroadcastSignatureException (eventID);
			}
		}
	}

	public static IEnumerator Broadcast<T, U> (GlobalEvent eventName, T arg1, U arg2, YieldInstruction[] delayInstrunctions)
	{
		int eventID = (int)eventName;
		Delegate tempDel = globalEvents[eventID];

		if (tempDel != null) {
			var broadcastEvent = tempDel as Action<T, U>;

			if (broadcastEvent != null) {
				foreach (var instruction in delayInstrunctions) {
					yield return instruction;
				}

				broadcastEvent (arg1, arg2);
			} else {
				throw CreateBroadcastSignatureException (eventID);
			}
		}
	}

	public static IEnumerator Broadcast<T, U, V> (GlobalEvent eventName, T arg1, U arg2, V arg3, YieldInstruction[] delayInstrunctions)
	{
		int eventID = (int)eventName;
		Delegate tempDel = globalEvents[eventID];

		if (tempDel != null) {
			var broadcastEvent = tempDel as Action<T, U, V>;

			if (broadcastEvent != null) {
				foreach (var instruction in delayInstrunctions) {
					yield return instruction;
				}

				broadcastEvent (arg1, arg2, arg3);
			} else {
				throw CreateBroadcastSignatureException (eventID);
			}
		}
	}
}
