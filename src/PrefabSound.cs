using UnityEngine;

/// <summary>
/// Left on a bundled prefab in place of the press sound of a button: the Resources path
/// PrefabInflator loads it from.
/// </summary>
public class PrefabSound : MonoBehaviour
{
	public string savedName;
}
