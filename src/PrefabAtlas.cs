using UnityEngine;

/// <summary>
/// Left on a bundled prefab in place of the atlas of a UISprite: the Resources path PrefabInflator
/// loads it from, and the sprite name to set.
/// </summary>
public class PrefabAtlas : MonoBehaviour
{
	public string savedName;

	public string spriteName;
}
