// Stand-in for Unity's coroutines and Invoke (UnityEngine): yield instructions, Coroutine, AsyncOperation, scheduling on game time.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// Waits while keepWaiting is true (the runner steps it as a nested routine, one frame per check).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	/// <summary>
	/// Only isDone is kept in this stub; Unity's AsyncOperation also has progress, priority and
	/// allowSceneActivation.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		internal void Finish() { isDone = true; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;
	}

	public static partial class Engine
	{
		private sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string name;
			public double time;
			public float repeat;
		}

		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new System.NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("StartCoroutine: " + owner.name + " is inactive, so the coroutine does not start");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co.owner, owner)) co.done = true;
		}

		// Runs the routine to its next wait; a yielded IEnumerator runs nested, its caller resumes when it ends.
		private static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (System.Exception e) { Debug.LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y;
				co.frame = Time.frameCount;
				if (y is WaitForSeconds s) co.until = Time.now + s.seconds;
				return;
			}
		}

		// phase 0: after FixedUpdate, 1: the frame's resume point, 2: end of frame.
		private static void RunCoroutines(int phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co, phase)) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		private static bool Ready(Coroutine co, int phase)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame) return phase == 2;
			if (Time.frameCount <= co.frame) return false;
			if (w is WaitForFixedUpdate) return phase == 0;
			if (phase != 1) return false;
			if (w is WaitForSeconds) return Time.now >= co.until;
			if (w is Coroutine other) return other.done;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.now + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && (name == null || e.name == name));
		}

		// Due invokes in time order; a repeating one faster than a frame catches up within the frame.
		private static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.OrderBy(e => e.time).ToArray())
			{
				for (int guard = 0; guard < 1000 && e.time <= Time.now && invokes.Contains(e); guard++)
				{
					if (e.owner.destroyed) { invokes.Remove(e); break; }
					if (e.repeat > 0f) e.time += e.repeat;
					else invokes.Remove(e);
					MethodInfo m = FindMethod(e.owner.GetType(), e.name, 0);
					if (m == null) Debug.LogError("Invoke: " + e.owner.GetType().Name + " has no method " + e.name);
					else Call(e.owner, m, null);
				}
			}
		}
	}
}
