// Stand-in for Unity's Resources and TextAsset (UnityEngine): registered prefabs, text files and animator controllers from Assets/Resources, blank art placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"); } }

		// Asset types by file extension, for loads that do not name a type.
		private static readonly Dictionary<string, string> byExtension = new Dictionary<string, string>
		{
			{ ".txt", "TextAsset" }, { ".json", "TextAsset" }, { ".bytes", "TextAsset" },
			{ ".png", "Texture2D" }, { ".jpg", "Texture2D" }, { ".mat", "Material" }, { ".controller", "RuntimeAnimatorController" },
			{ ".wav", "AudioClip" }, { ".mp3", "AudioClip" }, { ".ogg", "AudioClip" }
		};

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			GameObject template = Engine.Template(path);
			if (template != null)
				return typeof(Component).IsAssignableFrom(type) ? template.GetComponent(type) : type.IsInstanceOfType(template) ? template : null;
			string file = FindFile(path);
			if (type == typeof(Object) || type.IsAbstract)
			{
				if (file == null) return null;
				string name;
				if (!byExtension.TryGetValue(Path.GetExtension(file).ToLowerInvariant(), out name)) return null;
				Type found = typeof(Object).Assembly.GetType("UnityEngine." + name);
				if (found == null || !type.IsAssignableFrom(found)) return null;
				type = found;
			}
			if (type == typeof(TextAsset))
				return file == null ? null : Cached(path, type, () => new TextAsset { bytes = File.ReadAllBytes(file) });
			if (type == typeof(RuntimeAnimatorController) && file != null)
				return Cached(path, type, () => RuntimeAnimatorController.Parse(File.ReadAllText(file)));
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			// Any other type gives a blank instance, cached by type and path, even when no file
			// matches, unlike Unity, which returns null for an asset it cannot find.
			return Cached(path, type, () => (Object)Activator.CreateInstance(type, true));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			foreach (string p in Engine.PrefabPaths.Where(p => p.StartsWith(path + "/")).ToArray())
				if (Load(p, typeof(T)) is T t) found.Add(t);
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
					if (Load(path + "/" + Path.GetFileNameWithoutExtension(f), typeof(T)) is T t) found.Add(t);
			return found.ToArray();
		}

		private static string FindFile(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"));
		}

		private static Object Cached(string path, Type type, Func<Object> make)
		{
			string key = type.FullName + ":" + path;
			Object o;
			if (!placeholders.TryGetValue(key, out o))
			{
				o = make();
				o.name = Path.GetFileName(path);
				placeholders[key] = o;
			}
			return o;
		}
	}
}
