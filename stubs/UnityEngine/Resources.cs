// Stand-in for UnityEngine.Resources and AssetBundle: the art is not here, so each asset asked for is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// An untyped load gives a prefab: a blank GameObject asset.
		public static Object Load(string path)
		{
			return Load(path, typeof(GameObject));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if (!loaded.TryGetValue(key, out asset) || !asset)
				loaded[key] = asset = Placeholder(path.Substring(path.LastIndexOf('/') + 1), systemTypeInstance);
			return asset;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			foreach (Object o in loaded.Values)
				if (type.IsInstanceOfType(o) && !(o is GameObject) && !(o is Component))
					found.Add(o);
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				typed.SetValue(found[i], i);
			return (Object[])typed;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { done = true };
		}

		// A GameObject asset (holding the component when one is asked for), or a blank asset.
		internal static Object Placeholder(string name, Type type)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Component c = Host.CreateAsset(type == typeof(GameObject) ? typeof(Transform) : type, name);
				return type == typeof(GameObject) ? (Object)c.gameObject : c;
			}
			return Host.Blank(type, name) as Object;
		}
	}

	public class AssetBundle : Object
	{
		Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public Object Load(string name, Type type)
		{
			string key = type.FullName + ":" + name;
			Object asset;
			if (!assets.TryGetValue(key, out asset) || !asset)
				assets[key] = asset = Resources.Placeholder(name, type);
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in assets.Values)
					Object.Destroy(o);
			assets.Clear();
		}
	}
}
