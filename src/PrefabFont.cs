using UnityEngine;

/// <summary>
/// Left on a bundled prefab in place of the font of a UILabel: the Resources path PrefabInflator
/// loads it from.
/// </summary>
public class PrefabFont : MonoBehaviour
{
	public string savedName;
}
