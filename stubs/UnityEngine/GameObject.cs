// Stand-in for UnityEngine.GameObject: a node of the object tree holding components, active or not.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool dontDestroyOnLoad;
		internal bool isAsset;
		// A blank placeholder (a reference the host filled, a loaded asset, or a copy of one): see Host.Answer.
		internal bool blank;
		int objectLayer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			Transform t = new Transform();
			t.gameObjectRef = this;
			components.Add(t);
			Engine.objects.Add(this);
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public int layer
		{
			get { return objectLayer; }
			// Any int is kept, while Unity logs an error for a layer outside 0 to 31.
			set { objectLayer = value; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform t = transform;
				for (; t.parentRef != null; t = t.parentRef)
					if (!t.gameObjectRef.active)
						return false;
				return t.gameObjectRef.active && !t.gameObjectRef.isAsset;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			List<GameObject> tree = transform.Tree();
			List<bool> before = tree.ConvertAll(g => g.activeInHierarchy);
			active = value;
			for (int i = 0; i < tree.Count; i++)
				if (before[i] != tree[i].activeInHierarchy)
					Engine.ActiveChanged(tree[i], !before[i]);
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType, true);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			return AddComponent(Engine.FindType(className));
		}

		public Component GetComponent(Type type)
		{
			// When this object holds no such component, the result comes from Host.Answer rather
			// than the null Unity would give.
			return Held(type) ?? Host.Answer(this, type);
		}

		// The component of the type this object holds, never a blank one.
		internal Component Held(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			return components.Find(c => c.GetType().Name == type && !c.destroyed);
		}

		internal Component[] GetComponents(Type type)
		{
			return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}

		internal Component GetComponentInChildren(Type type)
		{
			foreach (GameObject go in transform.Tree())
				if (go.activeInHierarchy || go == this)
				{
					Component c = go.Held(type);
					if (c != null)
						return c;
				}
			// As in GetComponent, finding nothing in the tree falls back to Host.Answer instead of
			// Unity's null.
			return Host.Answer(this, type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		// Every one held: none is an answer the scripts walk (PrefabInflator tells by the markers found whether to
		// restore anything), so no blank is made here.
		internal Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in transform.Tree())
				if (includeInactive || go.activeInHierarchy)
					found.AddRange(go.GetComponents(type));
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed)
					continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName, value);
				if (m == null)
					continue;
				received = true;
				Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
