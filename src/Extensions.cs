using UnityEngine;
using LitJson;

/// <summary>
/// Extension methods on GameObject (a whole branch at once) and on JsonData (key checks).
/// </summary>
public static class Extensions
{
	public static void SetChildrenActiveRecursively(this GameObject go, bool active)
	{
		go.SetActive(active);
		foreach (Transform child in go.transform)
		{
			SetChildrenActiveRecursively(child.gameObject, active);
		}
	}

	public static void EnableRenderRecursively(this GameObject go, bool enable)
	{
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = enable;
		}
	}

	public static void SetLayerRecursively(this GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	public static bool Contains(this JsonData data, string key)
	{
		return data.ContainsKey(key);
	}

	public static bool ContainsAndNotNull(this JsonData data, string key)
	{
		return data.ContainsKey(key) && data[key] != null;
	}
}
