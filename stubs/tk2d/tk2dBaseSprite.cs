// Stand-in for 2D Toolkit's tk2dBaseSprite: holds the sprite's collection, sprite id, colour and scale; no mesh is built.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField]
	private tk2dSpriteCollectionData collection;

	[SerializeField]
	private int _spriteId;

	[SerializeField]
	private Color _color = Color.white;

	[SerializeField]
	private Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public float Alpha
	{
		get { return _color.a; }
		set { _color.a = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public bool SetSprite(string spriteName)
	{
		int id = collection.GetSpriteIdByName(spriteName, -1);
		if (id == -1)
		{
			Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
			return false;
		}
		SetSprite(id);
		return true;
	}

	public int GetSpriteIdByName(string name)
	{
		return collection.GetSpriteIdByName(name);
	}

	/// <summary>
	/// The current definition's bounds times scale; empty when the collection has no such sprite.
	/// </summary>
	public Bounds GetBounds()
	{
		if (collection == null || _spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		Vector3[] b = collection.spriteDefinitions[_spriteId].boundsData;
		return new Bounds(Vector3.Scale(b[0], _scale), Vector3.Scale(b[1], _scale));
	}
}
