using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out copies of one prefab and takes them back. Init makes the copies up front; a request
/// on an empty pool makes one more. Copies are active while handed out and inactive in the pool.
/// </summary>
public class GameObjectPool : MonoBehaviour
{
	public string DefaultName;

	private GameObject _prefab;

	private Stack<GameObject> _free = new Stack<GameObject>();

	public void Init(int size, GameObject prefab)
	{
		_prefab = prefab;
		for (int i = 0; i < size; i++)
		{
			Release(CreateInstance());
		}
	}

	public GameObject GetGameObject()
	{
		GameObject instance = _free.Count > 0 ? _free.Pop() : CreateInstance();
		instance.SetActive(true);
		return instance;
	}

	public void Release(GameObject instance)
	{
		instance.SetActive(false);
		_free.Push(instance);
	}

	private GameObject CreateInstance()
	{
		GameObject instance = (GameObject)Instantiate(_prefab);
		instance.name = DefaultName;
		instance.transform.parent = transform;
		return instance;
	}
}
