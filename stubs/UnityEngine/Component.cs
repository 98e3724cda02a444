// Stand-in for UnityEngine.Component and Behaviour: parts attached to a GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectRef;
		internal bool awoken;
		internal bool started;

		public GameObject gameObject
		{
			get { return gameObjectRef; }
		}

		public Transform transform
		{
			get { return gameObjectRef.transform; }
		}

		public override string name
		{
			get { return gameObjectRef != null ? gameObjectRef.name : base.name; }
			set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; }
		}

		public Animation animation
		{
			get { return gameObject.animation; }
		}

		public Renderer renderer
		{
			get { return gameObject.renderer; }
		}

		public Collider collider
		{
			get { return gameObject.collider; }
		}

		public Camera camera
		{
			get { return gameObject.camera; }
		}

		public Rigidbody rigidbody
		{
			get { return gameObject.rigidbody; }
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		internal void SetEnabledQuietly(bool value)
		{
			isEnabled = value;
		}

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (gameObjectRef != null && gameObjectRef.activeInHierarchy && awoken)
					Engine.Lifecycle(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}
}
