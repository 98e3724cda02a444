using System.Collections;
using UnityEngine;

/// <summary>
/// Stands in for a prefab from an asset bundle: ChangeAssetCoroutine loads it, and ProcessAsset
/// puts a copy under this object, inflated by the object's PrefabInflator.
/// </summary>
public class PrefabProxy : BaseProxy<GameObject>
{
	protected GameObject prefab;

	protected PrefabInflator inflator;

	public GameObject Prefab
	{
		get { return prefab; }
	}

	public virtual IEnumerator ChangeAssetCoroutine(string assetName, int bundleId)
	{
		this.assetName = assetName;
		this.bundleId = bundleId;
		assetReady = false;
		inflator = GetComponent<PrefabInflator>();
		yield return StartCoroutine(UpdateAsset(true));
	}

	protected override IEnumerator ProcessAsset(GameObject p)
	{
		prefab = Instantiate(p) as GameObject;
		inflator.Inflate(prefab);
		prefab.transform.parent = transform;
		prefab.transform.localPosition = p.transform.localPosition;
		prefab.transform.localScale = p.transform.localScale;
		assetReady = true;
		yield break;
	}

	protected virtual IEnumerator DestroyPrefabCoroutine()
	{
		if (prefab != null)
		{
			Destroy(prefab);
			prefab = null;
		}
		yield break;
	}

	public IEnumerator WaitForAssetReady()
	{
		while (!assetReady)
		{
			yield return 0;
		}
	}

	public override void ResetProxy()
	{
		base.ResetProxy();
		StartCoroutine(DestroyPrefabCoroutine());
	}
}
