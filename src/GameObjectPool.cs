using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out copies of one prefab and takes them back. Init makes the copies up front, started; a request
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
		List<GameObject> copies = new List<GameObject>();
		for (int i = 0; i < size; i++)
		{
			copies.Add(CreateInstance());
		}
		StartCoroutine(ReleaseStarted(copies));
	}

	// Into the pool once a frame has started them: a copy's Start may set up what its play reads (SingleScoreFx).
	private IEnumerator ReleaseStarted(List<GameObject> copies)
	{
		yield return null;
		foreach (GameObject copy in copies)
		{
			Release(copy);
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
