// Stand-in for Unity's Animator and RuntimeAnimatorController (UnityEngine): plays a controller from its plainest asset, a JSON
// .controller: its parameters with their defaults ("trigger" for a trigger) and its states, the first one the default, each with
// the parameter values that enter it ("when"), the anchored positions it leaves its children at and the animation events it
// sends (method name: seconds into the state). No curves: nothing moves in between.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal sealed class State
		{
			internal readonly Dictionary<string, bool> when = new Dictionary<string, bool>();
			internal readonly Dictionary<string, Vector2> leaves = new Dictionary<string, Vector2>();
			internal readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
		}

		internal readonly Dictionary<string, bool> defaults = new Dictionary<string, bool>();
		internal readonly HashSet<string> triggers = new HashSet<string>();
		internal readonly List<State> states = new List<State>();

		internal static RuntimeAnimatorController Parse(string json)
		{
			RuntimeAnimatorController c = new RuntimeAnimatorController();
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				foreach (JsonProperty p in doc.RootElement.GetProperty("parameters").EnumerateObject())
				{
					if (p.Value.ValueKind == JsonValueKind.String) c.triggers.Add(p.Name);
					c.defaults[p.Name] = p.Value.ValueKind == JsonValueKind.True;
				}
				foreach (JsonElement e in doc.RootElement.GetProperty("states").EnumerateArray())
				{
					State s = new State();
					JsonElement part;
					if (e.TryGetProperty("when", out part))
						foreach (JsonProperty p in part.EnumerateObject()) s.when[p.Name] = p.Value.GetBoolean();
					if (e.TryGetProperty("anchoredPosition", out part))
						foreach (JsonProperty p in part.EnumerateObject()) s.leaves[p.Name] = new Vector2(p.Value[0].GetSingle(), p.Value[1].GetSingle());
					if (e.TryGetProperty("events", out part))
						foreach (JsonProperty p in part.EnumerateObject()) s.events.Add(new KeyValuePair<float, string>(p.Value.GetSingle(), p.Name));
					s.events.Sort((a, b) => a.Key.CompareTo(b.Key));
					c.states.Add(s);
				}
			}
			return c;
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;

		[System.NonSerialized]
		private Dictionary<string, bool> parameters;
		[System.NonSerialized]
		private RuntimeAnimatorController playing;
		[System.NonSerialized]
		private RuntimeAnimatorController.State state;
		[System.NonSerialized]
		private double entered;
		[System.NonSerialized]
		private int sent;

		private Dictionary<string, bool> Parameters
		{
			get { return parameters ?? (parameters = new Dictionary<string, bool>()); }
		}

		// Triggers are kept as bools, as Unity's parameter list shows them; a transition that takes one resets it.
		public void SetTrigger(string name) { Parameters[name] = true; }
		public void SetBool(string name, bool value) { Parameters[name] = value; }

		// As in Unity, enabling the object starts its controller again: default parameters, default state.
		private void OnEnable()
		{
			playing = runtimeAnimatorController;
			if (playing == null || playing.states.Count == 0) return;
			parameters = new Dictionary<string, bool>(playing.defaults);
			Enter(playing.states[0]);
		}

		// The frame's animation step, after Update: the first other state whose values hold is entered, and the state's
		// events whose time has come are sent, as Unity sends them, to the animator's object.
		internal void Advance()
		{
			if (!ReferenceEquals(playing, runtimeAnimatorController)) OnEnable();
			if (playing == null || playing.states.Count == 0) return;
			RuntimeAnimatorController.State next = playing.states.FirstOrDefault(s => s != state && s.when.Count > 0
				&& s.when.All(w => Parameters.TryGetValue(w.Key, out bool v) && v == w.Value));
			if (next != null)
			{
				foreach (string name in next.when.Keys.Where(playing.triggers.Contains)) parameters[name] = false;
				Enter(next);
			}
			while (sent < state.events.Count && Time.now >= entered + state.events[sent].Key - 1e-6)
				gameObject.SendMessage(state.events[sent++].Value);
		}

		private void Enter(RuntimeAnimatorController.State s)
		{
			state = s;
			entered = Time.now;
			sent = 0;
			foreach (KeyValuePair<string, Vector2> leave in s.leaves)
				((RectTransform)transform.Find(leave.Key)).anchoredPosition = leave.Value;
		}
	}
}
