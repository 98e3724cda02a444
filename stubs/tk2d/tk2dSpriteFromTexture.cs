// Stand-in for 2D Toolkit's tk2dSpriteFromTexture and tk2dSpriteCollectionSize: ForceBuild makes a one-sprite collection
// for the texture on its own object and shows it on this object's tk2dSprite.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 100.0f;
}

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;
	public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();

	private tk2dSpriteCollectionData _collection;

	public void ForceBuild()
	{
		if (_collection != null)
		{
			Object.Destroy(_collection.gameObject);
		}

		_collection = new GameObject("SpriteFromTexture " + (texture != null ? texture.name : "")).AddComponent<tk2dSpriteCollectionData>();
		tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
		definition.name = (texture != null) ? texture.name : "";
		_collection.spriteDefinitions = new tk2dSpriteDefinition[] { definition };

		tk2dSprite sprite = GetComponent<tk2dSprite>();
		if (sprite == null)
		{
			sprite = gameObject.AddComponent<tk2dSprite>();
		}
		sprite.Collection = _collection;
		sprite.spriteId = 0;
	}
}
