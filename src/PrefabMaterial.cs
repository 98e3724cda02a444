using UnityEngine;

/// <summary>
/// Left on a bundled prefab in place of the material of a MeshRenderer: the Resources path
/// PrefabInflator loads it from.
/// </summary>
public class PrefabMaterial : MonoBehaviour
{
	public string savedName;
}
