// The host's side of the engine stand-in (what Unity itself does around the scripts): for the start and tests only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FixedStep = 1f / 30f;
		const int PlaceholderDepth = 2;

		// Destroys every object; Time back to 0; level registrations cleared; the scripts' static fields start again.
		public static void Reset()
		{
			Engine.Reset();
			Domain.Reload();
		}

		// When set, frames keep pace with the wall clock (30 a second, as on a device), so threads and the network
		// answer within the game time they would take; otherwise frames run as fast as they can.
		public static bool RealTime;

		// One frame: Start, Update, coroutines, Invoke, LateUpdate, level loads, destroys.
		public static void Step()
		{
			Engine.Frame();
			if (RealTime)
			{
				int ahead = (int)((Time.unscaledTime - (float)Time.clock.Elapsed.TotalSeconds) * 1000f);
				if (ahead > 0)
					System.Threading.Thread.Sleep(ahead);
			}
		}

		// Steps frames until the condition holds or maxSeconds of frames pass (whatever Time.timeScale is); returns the condition.
		public static bool RunUntil(Func<bool> cond, float maxSeconds)
		{
			float end = Time.unscaledTime + maxSeconds;
			while (!cond() && Time.unscaledTime < end)
				Step();
			return cond();
		}

		// The device's input as the host sets it: touches this frame, held keys.
		public static void SetTouches(params Touch[] touches)
		{
			Input.touches = touches;
		}

		public static void SetKey(KeyCode key, bool held)
		{
			if (held)
				Input.keys.Add(key);
			else
				Input.keys.Remove(key);
		}

		public static T Create<T>() where T : Component
		{
			return (T)Create(typeof(T));
		}

		// A GameObject holding the component as a scene would: each serialized reference filled with a blank placeholder of its type.
		public static Component Create(Type t, string name = null)
		{
			return Create(t, name ?? t.Name, null, new List<Type>(), false);
		}

		// A prefab-like asset: made the same way, kept out of the scene (not woken, not found) until instantiated.
		internal static Component CreateAsset(Type t, string name)
		{
			return Create(t, name, null, new List<Type>(), true);
		}

		public static void RegisterLevel(string levelName, Type rootComponent)
		{
			Engine.levels[levelName] = rootComponent;
		}

		static Component Create(Type t, string name, Transform parent, List<Type> path, bool asset)
		{
			GameObject go = new GameObject(name);
			go.isAsset = asset;
			if (parent != null)
				go.transform.SetParent(parent, false);
			Component c = t == typeof(Transform) ? go.transform : Engine.AddComponent(go, t, false);
			path.Add(t);
			if (path.Count <= PlaceholderDepth)
				foreach (Component part in go.components.ToArray())
					Fill(part, path);
			path.RemoveAt(path.Count - 1);
			foreach (Component part in go.components.ToArray())
				Engine.Wake(part);
			return c;
		}

		static void Fill(Component c, List<Type> path)
		{
			if (c is Transform)
				return;
			foreach (FieldInfo f in Engine.SerializedFields(c.GetType(), false))
			{
				object value = f.GetValue(c);
				if (value != null && !(value is Object && !(Object)value))
					continue;
				object placeholder = Placeholder(f.FieldType, f.Name, c.transform, path);
				if (placeholder != null)
					f.SetValue(c, placeholder);
			}
		}

		static object Placeholder(Type type, string name, Transform parent, List<Type> path)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
				return null;
			if (type == typeof(GameObject))
				return new GameObject(name) { }.Attach(parent);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (path.Contains(type))
					return null;
				return Create(type, name, parent, path, false);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (typeof(Object).IsAssignableFrom(type) || Serializable(type))
				return Blank(type, name);
			return null;
		}

		// A [Serializable] class of the game's own (the engine fills those; not System types, generics or delegates).
		static bool Serializable(Type type)
		{
			return type.IsClass && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly && type.Namespace != "System" && !(type.Namespace ?? "").StartsWith("System.");
		}

		// A blank asset of the type (texture, clip, material...), named for its use.
		internal static object Blank(Type type, string name)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return null;
			object o = Activator.CreateInstance(type, true);
			if (o is Object)
				((Object)o).name = name;
			return o;
		}

		static GameObject Attach(this GameObject go, Transform parent)
		{
			go.transform.SetParent(parent, false);
			return go;
		}
	}
}
