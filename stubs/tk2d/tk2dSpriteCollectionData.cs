// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition: a collection of named sprite definitions (no textures or meshes).
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	// Centre and size of the sprite's bounds in local units.
	public Vector3[] boundsData = new Vector3[] { Vector3.zero, Vector3.zero };
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// <summary>
	/// The index of the definition with this name, or 0 when the collection has none.
	/// </summary>
	public int GetSpriteIdByName(string name)
	{
		return GetSpriteIdByName(name, 0);
	}

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
			{
				return i;
			}
		}
		return defaultValue;
	}
}
