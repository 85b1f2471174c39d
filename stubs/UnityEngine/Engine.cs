// Stand-in for Unity's player loop (UnityEngine): the driver the host and tests call (Reset, scenes, prefabs, frames) and the message dispatch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> awake = new List<Component>();
		private static readonly List<Component> pending = new List<Component>();
		private static readonly List<Object> destroyQueue = new List<Object>();
		private static readonly List<KeyValuePair<Object, double>> delayed = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<string, KeyValuePair<int, Action>> scenes = new Dictionary<string, KeyValuePair<int, Action>>();
		private static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
		private static readonly List<AsyncOperation> loadOps = new List<AsyncOperation>();
		private static string pendingScene;
		private static bool loadingScene;
		private static int loading;
		private static bool inFrame;

		public static bool QuitRequested { get; internal set; }

		// A fresh launch. Scene and prefab registrations are cleared too: the host registers them again after each Reset.
		public static void Reset(string dataPath)
		{
			foreach (GameObject go in objects.ToArray())
				if ((object)go.transform.parent == null) DestroyNow(go);
			objects.Clear(); awake.Clear(); pending.Clear(); destroyQueue.Clear(); delayed.Clear();
			coroutines.Clear(); invokes.Clear(); scenes.Clear(); prefabs.Clear(); templates.Clear(); loadOps.Clear();
			Resources.placeholders.Clear();
			pendingScene = null; loadingScene = false; loading = 0; inFrame = false; QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Application.Reset(dataPath);
			ResetStatics();
			Debug.Reset();
			PlayerPrefs.Load();
		}

		public static void RegisterScene(string name, int buildIndex, Action build) { scenes[name] = new KeyValuePair<int, Action>(buildIndex, build); }
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; }

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame(null);
		}

		// One frame with the player's input applied where Unity's event system takes it: in Update, after the frame's physics.
		public static void Step(Action input) { Frame(input); }

		public static void RunSeconds(float seconds)
		{
			double end = Time.now + seconds - 1e-6;
			while (Time.now < end && !QuitRequested) Frame(null);
		}

		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

		private static void Frame(Action input)
		{
			inFrame = true;
			try
			{
				Time.Advance();
				RunStarts();
				// FixedUpdate and one physics step of fixedDeltaTime run exactly once per frame
				// here, whereas Unity runs zero or more fixed steps per frame depending on the
				// time that has passed.
				SendToStarted("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				RunCoroutines(0);
				RunCoroutines(1);
				RunStarts();
				input?.Invoke();
				SendToStarted("Update");
				RunInvokes();
				RunAnimators();
				SendToStarted("LateUpdate");
				RunCoroutines(2);
				List<Object> due = new List<Object>(destroyQueue);
				destroyQueue.Clear();
				due.AddRange(delayed.Where(d => d.Value <= Time.now).Select(d => d.Key));
				delayed.RemoveAll(d => d.Value <= Time.now);
				foreach (Object o in due) DestroyNow(o);
				awake.RemoveAll(c => c.destroyed);
			}
			finally { inFrame = false; }
			ProcessLoads();
			Input.EndFrame();
		}

		private static void RunStarts()
		{
			foreach (Component c in awake.ToArray())
			{
				if (c.started || c.destroyed || !c.Enabled || !c.gameObject.activeInHierarchy) continue;
				c.started = true;
				MethodInfo m = FindMethod(c.GetType(), "Start", 0);
				if (m != null && Call(c, m, null) is System.Collections.IEnumerator routine && c is MonoBehaviour mb)
					StartCoroutine(mb, routine);
			}
		}

		private static void SendToStarted(string message)
		{
			foreach (Component c in awake.ToArray())
				if (c.started && !c.destroyed && c.Enabled && c.gameObject.activeInHierarchy)
					Send(c, message, null, false);
		}

		private static void RunAnimators()
		{
			foreach (Component c in awake.ToArray())
				if (c is Animator a && !c.destroyed && c.Enabled && c.gameObject.activeInHierarchy) a.Advance();
		}

		private static void SendToAll(string message, object arg)
		{
			foreach (Component c in awake.ToArray())
				if (!c.destroyed && c.gameObject.activeInHierarchy)
					Send(c, message, arg, true);
		}

		// ---- messages by reflection, any visibility; an exception is logged and the caller goes on

		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			(Type, string, int) key = (type, name, argc);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc);
			methods[key] = found;
			return found;
		}

		internal static bool Send(Component c, string name, object arg, bool hasArg)
		{
			MethodInfo m = (hasArg ? FindMethod(c.GetType(), name, 1) : null) ?? FindMethod(c.GetType(), name, 0);
			if (m == null) return false;
			Call(c, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
			return true;
		}

		internal static object Call(Component c, MethodInfo m, object[] args)
		{
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		// ---- waking: Awake and OnEnable when a component is added to, or first becomes active in, an active hierarchy

		internal static void BeginLoad() { loading++; }

		internal static void EndLoad()
		{
			if (--loading > 0) return;
			Component[] list = pending.ToArray();
			pending.Clear();
			foreach (Component c in list)
				if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
		}

		internal static void Added(Component c)
		{
			if (loading > 0 || c.gameObject.activeInHierarchy) Wake(c);
		}

		private static void Wake(Component c)
		{
			if (loading > 0) { pending.Add(c); return; }
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			awake.Add(c);
			Send(c, "Awake", null, false);
			if (!c.destroyed && c.Enabled && c.gameObject.activeInHierarchy) Send(c, "OnEnable", null, false);
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				if (active && !c.awoken) Wake(c);
				else if (c.awoken && c.Enabled) Send(c, active ? "OnEnable" : "OnDisable", null, false);
				if (!active && c is MonoBehaviour mb) StopCoroutines(mb);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
		}

		// ---- destroying

		internal static void ScheduleDestroy(Object o, float t)
		{
			if ((object)o == null) return;
			if (t > 0f) delayed.Add(new KeyValuePair<Object, double>(o, Time.now + t));
			else destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject go)
			{
				DestroyTree(go);
				Transform p = go.transform.parent;
				if ((object)p != null) p.children.Remove(go.transform);
			}
			else if (o is Transform) Debug.LogError("Destroy: a Transform goes only with its GameObject");
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (!(c is Transform)) DestroyComponent(c);
			foreach (Transform child in go.transform.children.ToArray())
				DestroyTree(child.gameObject);
			go.destroyed = true;
			go.transform.destroyed = true;
			objects.Remove(go);
		}

		private static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.awoken)
			{
				if (c.Enabled && c.gameObject.activeInHierarchy) Send(c, "OnDisable", null, false);
				Send(c, "OnDestroy", null, false);
			}
			c.destroyed = true;
		}

		// ---- scenes and prefabs

		internal static AsyncOperation RequestLoad(string name, int index)
		{
			if (name == null) name = scenes.FirstOrDefault(s => s.Value.Key == index).Key;
			if (name == null || !scenes.ContainsKey(name))
			{
				Debug.LogError("LoadLevel: no scene registered as " + (name ?? index.ToString()));
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			pendingScene = name;
			loadOps.Add(op);
			if (!inFrame && !loadingScene) ProcessLoads();
			return op;
		}

		// Destroys what DontDestroyOnLoad does not keep, builds the scene, then wakes it and sends OnLevelWasLoaded.
		private static void ProcessLoads()
		{
			while (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				AsyncOperation[] ops = loadOps.ToArray();
				loadOps.Clear();
				loadingScene = true;
				try
				{
					foreach (GameObject go in objects.ToArray())
						if ((object)go.transform.parent == null && !go.keepOnLoad && !go.isTemplate) DestroyNow(go);
					KeyValuePair<int, Action> scene = scenes[name];
					Application.loadedLevel = scene.Key;
					Application.loadedLevelName = name;
					BeginLoad();
					try { scene.Value(); }
					finally { EndLoad(); }
					SendToAll("OnLevelWasLoaded", scene.Key);
				}
				finally { loadingScene = false; }
				foreach (AsyncOperation op in ops) op.Finish();
			}
		}

		internal static GameObject Template(string path)
		{
			GameObject t;
			if (templates.TryGetValue(path, out t)) return t;
			Func<GameObject> build;
			if (!prefabs.TryGetValue(path, out build)) return null;
			BeginLoad();
			try
			{
				t = build();
				t.isTemplate = true;
				templates[path] = t;
			}
			finally { EndLoad(); }
			return t;
		}

		internal static IEnumerable<string> PrefabPaths { get { return prefabs.Keys; } }

		// ---- statics of the game and of the non-Unity stand-ins back to their launch values

		private static void ResetStatics()
		{
			HashSet<Type> types = new HashSet<Type>();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.GetName().Name != "Game" && a != typeof(Engine).Assembly) continue;
				Type[] all;
				try { all = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in all)
					if (Resettable(t))
						for (Type b = t; b != null && Resettable(b); b = b.BaseType)
							if (!b.ContainsGenericParameters) types.Add(b);
			}
			foreach (Type t in types)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						try { f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null); } catch (Exception) { }
			foreach (Type t in types)
				if (t.TypeInitializer != null)
					try { RerunInitializer(t.TypeInitializer); } catch (Exception) { }
		}

		// ConstructorInfo.Invoke runs a type initializer only once; a call from generated code runs it again.
		private static void RerunInitializer(ConstructorInfo cctor)
		{
			DynamicMethod dm = new DynamicMethod("cctor", null, Type.EmptyTypes, typeof(Engine).Module, true);
			ILGenerator il = dm.GetILGenerator();
			il.Emit(OpCodes.Call, cctor);
			il.Emit(OpCodes.Ret);
			((Action)dm.CreateDelegate(typeof(Action)))();
		}

		private static bool Resettable(Type t)
		{
			if (t.Assembly.GetName().Name == "Game") return true;
			return t.Assembly == typeof(Engine).Assembly && !(t.Namespace ?? "").StartsWith("UnityEngine");
		}
	}
}
