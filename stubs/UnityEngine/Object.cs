// Stand-in for UnityEngine.Object: names, the null/bool/== rules of destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objectName = "";
		internal bool destroyed;

		/// <summary>
		/// A destroyed object's name still reads and writes here, unlike Unity, which throws on a
		/// destroyed object.
		/// </summary>
		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// A copy of a plain asset (material, texture...) for Instantiate.
		internal Object Copy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.id = ++nextId;
			return copy;
		}

		public int GetInstanceID()
		{
			return id;
		}

		internal static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(original, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			Engine.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}
	}
}
