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
		// Elements of a serialized array or list of engine objects: enough for the indices the scripts use
		// (InventoryController's _creaturePositions[5], TeamCreatureBehaviour's _teamCreatures[5]).
		const int FewElements = 6;

		// Destroys every object; Time back to 0; level registrations cleared; the scripts' static fields start again; the
		// device id is a new run's (the host sets the device's own).
		public static void Reset()
		{
			Engine.Reset();
			Contents = null;
			Domain.Reload();
			SystemInfo.deviceUniqueIdentifier = null;
		}

		// What a few prefabs and scenes hold that no lookup tells (the start's table). Asked with the name of what the
		// host makes, it gives what adds to the blank the scripts and references that thing holds, or null: the class
		// and field ("PuzzleManager._piecePrefab") for a prefab a serialized reference holds, made as an asset as
		// prefabs are; the asset's name for a Resources or asset-bundle load; the component's class name for the root
		// Create makes (a level's root). Reset clears it.
		public static Func<string, Action<GameObject>> Contents;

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
			return Build(t.Name, Create(t, name ?? t.Name, null, new List<Type>(), false));
		}

		// A prefab-like asset: made the same way, kept out of the scene (not woken, not found) until instantiated.
		internal static Component CreateAsset(Type t, string name)
		{
			return Build(name, Create(t, name, null, new List<Type>(), true));
		}

		// What the table holds for the name, added to the blank; the objects it makes are blanks too (under a blank),
		// and the references it leaves empty are filled.
		static Component Build(string what, Component c)
		{
			Action<GameObject> build = Contents == null ? null : Contents(what);
			if (build == null)
				return c;
			HashSet<Component> before = new HashSet<Component>();
			foreach (GameObject part in c.transform.Tree())
				before.UnionWith(part.components);
			build(c.gameObject);
			foreach (GameObject part in c.transform.Tree())
			{
				part.blank |= c.gameObject.blank;
				foreach (Component added in part.components.ToArray())
					if (!before.Contains(added))
						Fill(added, new List<Type> { added.GetType() });
			}
			return c;
		}

		public static void RegisterLevel(string levelName, Type rootComponent)
		{
			Engine.levels[levelName] = rootComponent;
		}

		// A blank placeholder: an object holding the component, each serialized reference filled in turn as deep as the
		// references reach (a type already on the path is left empty, so that a cycle ends), then woken.
		static Component Create(Type t, string name, Transform parent, List<Type> path, bool asset)
		{
			GameObject go = new GameObject(name);
			go.isAsset = asset;
			go.blank = asset || path.Count > 0;
			if (parent != null)
				go.transform.SetParent(parent, false);
			Component c = t == typeof(Transform) ? go.transform : Engine.AddComponent(go, t, false);
			FillAndWake(go, 0, t, path);
			return c;
		}

		// The components of the object from the index on (the one made and those it requires), filled and woken.
		static void FillAndWake(GameObject go, int from, Type t, List<Type> path)
		{
			List<Component> made = go.components.GetRange(from, go.components.Count - from);
			path.Add(t);
			foreach (Component part in made)
				Fill(part, path);
			path.RemoveAt(path.Count - 1);
			foreach (Component part in made)
				Engine.Wake(part);
		}

		// A lookup on a blank placeholder that finds nothing of the type on the object: its whole tree is searched,
		// active or not, then the objects above it (a part of a scene finds the scene's script it belongs to, as
		// MapLevelInteraction its MapController), and, when none holds the type, a blank of it (a concrete one for an
		// abstract type) is added to the object, filled and woken as the host fills scene objects. Anything else
		// answers null.
		internal static Component Answer(GameObject go, Type type)
		{
			if (!go.blank || go.destroyed)
				return null;
			foreach (GameObject part in go.transform.Tree())
			{
				Component c = part.Held(type);
				if (c != null)
					return c;
			}
			for (Transform t = go.transform.parentRef; t != null; t = t.parentRef)
			{
				Component c = t.gameObjectRef.Held(type);
				if (c != null)
					return c;
			}
			Type concrete = Concrete(type);
			if (concrete == null || Marker(concrete))
				return null;
			// The path is what the object and those above it hold (past the Transform each holds), so that a lookup made
			// while waking cannot nest for ever.
			List<Type> path = new List<Type>();
			for (Transform t = go.transform; t != null; t = t.parentRef)
				foreach (Component held in t.gameObjectRef.components)
					if (!(held is Transform))
						path.Add(held.GetType());
			int from = go.components.Count;
			Component blank = Engine.AddComponent(go, concrete, false);
			FillAndWake(go, from, concrete, path);
			return blank;
		}

		// A script that holds data only (no method or property of its own or of its script bases): a marker that tells
		// by being there, as the Prefab* markers PrefabInflator restores art from; a blank one would claim data that
		// the asset never held, so none is made.
		static bool Marker(Type type)
		{
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				if (t == null || t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Length > 0)
					return false;
			return true;
		}

		// The type itself, or for an abstract component type the first concrete one its assembly derives from it.
		static Type Concrete(Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.ContainsGenericParameters)
				return null;
			if (!type.IsAbstract)
				return type;
			foreach (Type t in type.Assembly.GetTypes())
				if (!t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t))
					return t;
			return null;
		}

		static void Fill(Component c, List<Type> path)
		{
			if (c is Transform)
				return;
			foreach (FieldInfo f in Engine.SerializedFields(c.GetType(), false))
			{
				object value = f.GetValue(c);
				IList list = value as IList;
				Type element = Element(f.FieldType);
				// An array the script sized itself (new T[4]) gets its empty slots filled.
				if (list != null && list.Count > 0 && element != null)
				{
					for (int i = 0; i < list.Count; i++)
						if (Missing(list[i]))
							list[i] = Placeholder(element, f.Name, c.transform, path);
					continue;
				}
				if (!Missing(value))
					continue;
				// A reference to another script the object itself holds is that script, as a prefab's scripts on one
				// object refer to each other (a BattleCreatureBehaviour made by a lookup on a Creature2DProxy, its _creature).
				Component own = typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(Transform) ? c.gameObject.Held(f.FieldType) : null;
				if (own != null && own != c)
				{
					f.SetValue(c, own);
					continue;
				}
				object placeholder = Contents != null && Contents(f.DeclaringType.Name + "." + f.Name) != null ? Prefab(f, path) : Placeholder(f.FieldType, f.Name, c.transform, path);
				if (placeholder != null)
					f.SetValue(c, placeholder);
			}
		}

		static bool Missing(object value)
		{
			return value == null || (value is Object && !(Object)value);
		}

		// The element type of an array or list of engine objects, else null.
		static Type Element(Type type)
		{
			Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			return element != null && typeof(Object).IsAssignableFrom(element) ? element : null;
		}

		// A prefab the table holds for a reference: an asset, built from the table.
		static object Prefab(FieldInfo f, List<Type> path)
		{
			Type type = f.FieldType == typeof(GameObject) ? typeof(Transform) : Concrete(f.FieldType);
			Component c = Build(f.DeclaringType.Name + "." + f.Name, Create(type, f.Name, null, path, true));
			return f.FieldType == typeof(GameObject) ? (object)c.gameObject : c;
		}

		static object Placeholder(Type type, string name, Transform parent, List<Type> path)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type element = Element(type);
				int count = element != null ? FewElements : 0;
				IList list = type.IsArray ? Array.CreateInstance(type.GetElementType(), count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++)
				{
					object item = Placeholder(element, name, parent, path);
					if (type.IsArray)
						list[i] = item;
					else
						list.Add(item);
				}
				return list;
			}
			if (type.IsInterface || type.ContainsGenericParameters)
				return null;
			if (type == typeof(GameObject))
				return new GameObject(name) { blank = true }.Attach(parent);
			if (typeof(Component).IsAssignableFrom(type))
			{
				Type concrete = Concrete(type);
				if (concrete == null || path.Contains(concrete))
					return null;
				return Create(concrete, name, parent, path, false);
			}
			if (type.IsAbstract)
				return null;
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
