// Stand-in for Unity's Object (UnityEngine): names, instance ids, Instantiate (hierarchy clone), Destroy, DontDestroyOnLoad, Unity null semantics.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		private string m_Name;

		public string name
		{
			get { return this is Component c ? c.gameObject.name : m_Name; }
			set { if (this is Component c) c.gameObject.name = value; else m_Name = value; }
		}

		public override string ToString() { return (destroyed ? "null" : name) + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return id; }

		private static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

		public static void Destroy(Object obj, float t = 0f) { Engine.ScheduleDestroy(obj, t); }

		/// <summary>
		/// Any object's GameObject is marked here, a child too, where Unity warns that only root
		/// GameObjects are kept.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go != null) go.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		// Clones as Unity does: a GameObject (or a component's GameObject) with its children, components and
		// serialized fields, references into the cloned hierarchy pointing at the clones; the clones then wake.
		private static Object Clone(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("Instantiate: the original is null");
			GameObject source = original is Component comp ? comp.gameObject : original as GameObject;
			if (source == null)
			{
				// An asset clone here copies its fields as they stand, so a list or array it holds
				// is shared with the original, where Unity's Instantiate copies the serialized
				// contents.
				Object copy = (Object)original.MemberwiseClone();
				copy.id = ++nextId;
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			Engine.BeginLoad();
			try
			{
				GameObject root = CloneObject(source, null, map, pairs);
				root.name = source.name + "(Clone)";
				foreach (Component c in pairs)
					CopyFields(c, (Component)map[c], map);
				foreach (Component c in pairs)
					Engine.Added((Component)map[c]);
			}
			finally { Engine.EndLoad(); }
			return (Object)map[original];
		}

		private static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject go = new GameObject(src.name, src.transform.GetType(), src.activeSelf);
			go.tag = src.tag;
			go.layer = src.layer;
			go.transform.CopyLocal(src.transform);
			if (parent != null) go.transform.Attach(parent);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				go.Attach(nc);
				map[c] = nc;
				pairs.Add(c);
			}
			foreach (Transform child in src.transform.children.ToArray())
				CloneObject(child.gameObject, go.transform, map, pairs);
			return go;
		}

		private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		private static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						list.Add(f);
			fieldCache[type] = list;
			return list;
		}

		private static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				bool ok;
				object v = CopyValue(f.GetValue(from), f.FieldType, map, out ok);
				if (ok) f.SetValue(to, v);
			}
		}

		// Unity's serialization rules: values, strings, enums, Object references, arrays and lists of them, [Serializable] classes.
		private static object CopyValue(object v, Type type, Dictionary<object, object> map, out bool ok)
		{
			ok = true;
			if (typeof(Object).IsAssignableFrom(type))
			{
				object mapped;
				return v != null && map.TryGetValue(v, out mapped) ? mapped : v;
			}
			// Every value type is copied, where Unity leaves a custom struct without
			// [Serializable] at its default in the clone.
			if (type.IsValueType || type == typeof(string)) return v;
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				// A null array, like a null list below, stays null in the clone; Unity's
				// serializer gives the clone an empty one.
				if (v == null) return null;
				Array src = (Array)v;
				Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
					dst.SetValue(CopyValue(src.GetValue(i), type.GetElementType(), map, out ok), i);
				ok = true;
				return dst;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				if (v == null) return null;
				IList dst = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v)
					dst.Add(CopyValue(item, type.GetGenericArguments()[0], map, out ok));
				ok = true;
				return dst;
			}
			// Unity does not serialize delegate fields, so there a clone gets only what its
			// constructor sets.
			if (typeof(Delegate).IsAssignableFrom(type))
			{
				// A listener wired in the template calls the clone of its target, as a persistent call does in Unity.
				Delegate call = (Delegate)v;
				object target;
				return call != null && call.Target != null && map.TryGetValue(call.Target, out target) ? Delegate.CreateDelegate(type, target, call.Method) : v;
			}
			if (type.IsClass && !type.IsAbstract && (type.Attributes & TypeAttributes.Serializable) != 0)
			{
				// Null stays null and the value's own subclass is copied, where Unity, without
				// SerializeReference, makes a new instance of the declared type.
				if (v == null) return null;
				Type t = v.GetType();
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, copy, map);
				return copy;
			}
			ok = false;
			return null;
		}
	}
}
