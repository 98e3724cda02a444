using UnityEngine;
using LitJson;

/// <summary>
/// Extension methods on GameObject (a whole branch at once), Transform, Camera and JsonData (key
/// checks).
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

	public static void AddLocalPosition(this Transform transform, Vector3 offset)
	{
		transform.localPosition += offset;
	}

	/// <summary>
	/// Whether any of the camera's viewport rectangle lies on the screen.
	/// </summary>
	public static bool OnScreen(this Camera camera)
	{
		Rect rect = camera.rect;
		return rect.xMax > 0f && rect.xMin < 1f && rect.yMax > 0f && rect.yMin < 1f;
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
