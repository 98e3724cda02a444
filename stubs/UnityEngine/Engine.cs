// The stand-in engine's inner loop: object registry, messages, coroutines, Invoke, deferred destroys, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// Something a coroutine can yield and wait on until it is done (WWW, AsyncOperation).
	internal interface IWaitable
	{
		bool Ready { get; }
	}

	internal static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float due;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static Dictionary<string, Type> levels = new Dictionary<string, Type>();
		internal static List<Action> endOfFrame = new List<Action>();
		static Dictionary<ValueTuple<Type, string, bool>, MethodInfo> methods = new Dictionary<ValueTuple<Type, string, bool>, MethodInfo>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null)
					return t;
			}
			return null;
		}

		// A message method by name anywhere in the class chain, private or public; one taking the value first when a value is sent.
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			ValueTuple<Type, string, bool> key = ValueTuple.Create(type, name, value != null);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name)
						continue;
					int n = m.GetParameters().Length;
					if (n == 0 && none == null)
						none = m;
					else if (n == 1 && one == null)
						one = m;
				}
			}
			found = value != null ? (one ?? none) : (none ?? one);
			methods[key] = found;
			return found;
		}

		internal static object Call(Component target, MethodInfo m, object[] args)
		{
			if (m.GetParameters().Length == 1 && args == null)
			{
				Type p = m.GetParameters()[0].ParameterType;
				args = new object[] { p.IsValueType ? Activator.CreateInstance(p) : null };
			}
			try
			{
				object result = m.Invoke(target, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && target is MonoBehaviour)
					StartCoroutine((MonoBehaviour)target, routine, m.Name);
				return result;
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
				return null;
			}
		}

		internal static void Lifecycle(Component c, string name)
		{
			if (c.destroyed || !(c is MonoBehaviour))
				return;
			MethodInfo m = FindMethod(c.GetType(), name, null);
			if (m != null)
				Call(c, m, null);
		}

		static void Awake(Component c)
		{
			if (c.awoken)
				return;
			c.awoken = true;
			Lifecycle(c, "Awake");
		}

		static List<Type> adding = new List<Type>();

		// The components it requires come first; two that require each other are each added once.
		internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
		{
			adding.Add(type);
			try
			{
				foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (req.m_Type0 != null && !adding.Contains(req.m_Type0) && go.Held(req.m_Type0) == null)
						AddComponent(go, req.m_Type0, lifecycle);
			}
			finally
			{
				adding.Remove(type);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectRef = go;
			go.components.Add(c);
			if (lifecycle)
				Wake(c);
			return c;
		}

		// Awake, then OnEnable, for a component whose object is active.
		internal static void Wake(Component c)
		{
			if (!c.gameObjectRef.activeInHierarchy)
				return;
			Awake(c);
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled)
				Lifecycle(c, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (nowActive)
				{
					Wake(c);
					continue;
				}
				Behaviour b = c as Behaviour;
				if (b != null && b.enabled && c.awoken)
					Lifecycle(c, "OnDisable");
				foreach (Coroutine co in coroutines)
					if (co.owner == c)
						co.done = true;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName, lastFrame = Time.frameCount };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				return;
			}
			object current = c.routine.Current;
			WaitForSeconds wait = current as WaitForSeconds;
			IEnumerator nested = current as IEnumerator;
			if (wait != null)
				c.resumeAt = Time.time + wait.seconds;
			if (nested != null)
				current = StartCoroutine(c.owner, nested, null);
			c.waitingOn = current;
		}

		static bool Ready(Coroutine c)
		{
			object w = c.waitingOn;
			if (w is WaitForSeconds)
				return Time.time >= c.resumeAt;
			if (w is Coroutine)
				return ((Coroutine)w).done;
			if (w is IWaitable)
				return ((IWaitable)w).Ready;
			// A null, a WaitForFixedUpdate or any other value lets the coroutine resume in the
			// next frame's coroutine pass, after Update; Unity resumes a WaitForFixedUpdate right
			// after the physics step instead.
			return true;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.enabled && b.awoken && !b.destroyed)
						list.Add(b);
				}
			}
			return list;
		}

		static bool Live(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObjectRef.activeInHierarchy;
		}

		internal static void Frame()
		{
			Time.frameCount++;
			// Each frame advances game time by exactly one Host.FixedStep scaled by timeScale, and
			// FixedUpdate below runs once per frame. Unity takes frame time from the clock and
			// runs FixedUpdate zero or more times per frame to keep up with it.
			Time.deltaTime = Host.FixedStep * Time.timeScale;
			Time.exactTime += Time.deltaTime;
			Time.time = (float)Time.exactTime;
			Time.unscaledTime += Host.FixedStep;

			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour b in live)
			{
				if (!b.started && Live(b))
				{
					b.started = true;
					Lifecycle(b, "Start");
				}
			}
			foreach (MonoBehaviour b in live)
				if (Live(b))
					Lifecycle(b, "FixedUpdate");
			// The physics step: a body on an active object moves by its velocity.
			foreach (GameObject go in objects.ToArray())
				foreach (Rigidbody body in go.components.OfType<Rigidbody>())
					if (!go.destroyed && go.activeInHierarchy)
						go.transform.position += body.velocity * Time.deltaTime;
			// The bodies moved above got no gravity, drag or collision, which Unity's physics may
			// apply, so Update here sees positions changed by velocity alone.
			foreach (MonoBehaviour b in live)
				if (Live(b))
					Lifecycle(b, "Update");

			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
					continue;
				if (c.owner.destroyed || !c.owner.gameObjectRef.activeInHierarchy)
				{
					c.done = true;
					continue;
				}
				if (c.lastFrame == Time.frameCount || !Ready(c))
					continue;
				c.lastFrame = Time.frameCount;
				Advance(c);
			}
			coroutines.RemoveAll(c => c.done);

			foreach (Invocation i in invokes.ToArray())
			{
				if (i.due > Time.time)
					continue;
				invokes.Remove(i);
				if (i.owner.destroyed)
					continue;
				MethodInfo m = FindMethod(i.owner.GetType(), i.methodName, null);
				if (m != null)
					Call(i.owner, m, null);
			}

			foreach (MonoBehaviour b in live)
				if (Live(b))
					Lifecycle(b, "LateUpdate");

			UpdateVisibility();

			foreach (Action a in endOfFrame.ToArray())
			{
				endOfFrame.Remove(a);
				a();
			}
			foreach (KeyValuePair<Object, float> d in pendingDestroys.ToArray())
			{
				if (d.Value > Time.time)
					continue;
				pendingDestroys.Remove(d);
				DestroyNow(d.Key);
			}
			Input.EndFrame();
		}

		// What rendering would tell: a renderer coming into or leaving every enabled camera's view sends OnBecameVisible/OnBecameInvisible.
		static void UpdateVisibility()
		{
			List<Camera> cameras = new List<Camera>();
			List<Plane[]> views = new List<Plane[]>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				if (((Camera)o).enabled)
				{
					cameras.Add((Camera)o);
					views.Add(GeometryUtility.CalculateFrustumPlanes((Camera)o));
				}
			foreach (Object o in Object.FindObjectsOfType(typeof(Renderer)))
			{
				Renderer r = (Renderer)o;
				bool seen = false;
				if (r.enabled)
					for (int i = 0; i < cameras.Count; i++)
						if ((cameras[i].cullingMask & (1 << r.gameObject.layer)) != 0 && GeometryUtility.TestPlanesAABB(views[i], r.bounds))
							seen = true;
				if (seen != r.visible)
				{
					r.visible = seen;
					r.gameObject.SendMessage(seen ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				go.transform.SetParent(null, true);
				foreach (GameObject g in go.transform.Tree())
				{
					foreach (Component c in g.components.ToArray())
						DestroyComponent(c);
					g.destroyed = true;
					objects.Remove(g);
				}
			}
			else if (comp != null)
			{
				// Destroying a Transform is ignored silently here; Unity also keeps the Transform
				// but logs an error telling the caller to destroy the GameObject instead.
				if (comp is Transform)
					return;
				DestroyComponent(comp);
				comp.gameObjectRef.components.Remove(comp);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			Behaviour b = c as Behaviour;
			if (c.awoken && b != null && b.enabled && c.gameObjectRef.activeInHierarchy)
				Lifecycle(c, "OnDisable");
			if (c.awoken)
				Lifecycle(c, "OnDestroy");
			c.destroyed = true;
			foreach (Coroutine co in coroutines)
				if (co.owner == c)
					co.done = true;
			invokes.RemoveAll(i => i.owner == c);
		}

		// Instantiate: copies the object tree, its components and their serialized fields, with references inside the tree pointed at the copies.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject ?? (original is Component ? ((Component)original).gameObjectRef : null);
			if (root == null)
				return original.Copy();
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CloneTree(root, map);
			copy.name = root.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation.Value;
			}
			foreach (GameObject g in copy.transform.Tree())
				foreach (Component c in g.components.ToArray())
					Wake(c);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			go.active = source.active;
			go.layer = source.layer;
			go.blank = source.blank;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObjectRef = go;
				go.components.Add(n);
				map[c] = n;
				Behaviour b = c as Behaviour;
				if (b != null)
					((Behaviour)n).SetEnabledQuietly(b.enabled);
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject cc = CloneTree(child.gameObjectRef, map);
				cc.transform.parentRef = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		// Serialized fields of a class, or every field of a stand-in class (which keeps its state in plain fields).
		internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool allOfStandIns)
		{
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool standIn = allOfStandIns && t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (standIn || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						yield return f;
				}
			}
		}

		static void CopyFields(Component source, Component target, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType(), true))
				f.SetValue(target, Remap(f.GetValue(source), map));
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null)
				return null;
			object mapped;
			if (value is Object && map.TryGetValue(value, out mapped))
				return mapped;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			// Unity's serializer skips dictionaries, so a Unity clone keeps whatever its own
			// constructor put in such a field; here the clone gets a remapped copy of the
			// original's entries.
			IDictionary dictionary = value as IDictionary;
			if (dictionary != null && value.GetType().IsGenericType)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
				foreach (DictionaryEntry entry in dictionary)
					copy[Remap(entry.Key, map)] = Remap(entry.Value, map);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			// Any other reference, such as an instance of a plain serializable class, ends up
			// shared by original and clone here, while Unity's serializer gives the clone its own
			// copy of such an object's fields.
			return value;
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parentRef == null)
					DestroyNow(go);
			// What an OnDestroy above made goes as well, as at the end of play, with no messages of its own.
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.components)
					c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			levels.Clear();
			endOfFrame.Clear();
			Time.time = 0f;
			Time.exactTime = 0;
			Time.deltaTime = 0f;
			Time.frameCount = 0;
			Time.unscaledTime = 0f;
			Time.timeScale = 1f;
			Time.clock.Restart();
			Input.Reset();
			Application.Reset();
			Resources.loaded.Clear();
		}
	}
}
