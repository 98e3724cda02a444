/*
 * Extends the prefab proxy so a loaded asset can be placed at a given position and scale, and so a
 * placeholder object can stand in until an asset arrives. The four-argument ChangeAssetCoroutine
 * stores the placement and then starts the two-argument load, which polls assetReady each frame.
 * ProcessAsset receives the loaded prefab, removes the placeholder, starts destruction of the
 * previous prefab and instantiates the new one. ProcessAsset and SetDefaultObject set assetReady,
 * a field shared with the base class.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(PrefabInflator))]
public class Creature2DProxy : PrefabProxy 
{
    public Vector3 initPosition;
    public Vector3 initScale;
    bool hasPositionAndScale      = false;

    public GameObject defaultObject;

    public IEnumerator ChangeAssetCoroutine(string assetName, int bundleId, Vector3 position, Vector3 scale)
    {
        initPosition        = position;
        initScale           = scale;
        // From here on, ProcessAsset uses initPosition and initScale instead of the base
        // placement, because this code only ever sets the flag to true.
        hasPositionAndScale = true;

        StartCoroutine(ChangeAssetCoroutine(assetName, bundleId));
        yield return StartCoroutine(WaitForAssetReady());
    }

    public override IEnumerator ChangeAssetCoroutine( string assetName, int bundleId )
    {
        yield return StartCoroutine(base.ChangeAssetCoroutine(assetName, bundleId));

        while(!assetReady)
        {
            yield return 0;
        }
    }

    protected override IEnumerator ProcessAsset(GameObject p)
    {
        if (defaultObject != null)
        {
            Destroy(defaultObject);
        }

        StopCoroutine("DestroyPrefabCoroutine");
        StartCoroutine(base.DestroyPrefabCoroutine());

        if (hasPositionAndScale) {
            prefab = Instantiate(p, initPosition, Quaternion.identity) as GameObject; 
            inflator.Inflate(prefab);
            prefab.transform.parent = transform;  
            prefab.transform.localScale = initScale; 
        } else {
            StartCoroutine(base.ProcessAsset(p));
        }
        assetReady = true;
        yield break;
    }

    protected override IEnumerator DestroyPrefabCoroutine()
    {
      // Waits two frames before the base destruction runs.
      yield return 0;
      yield return 0;
      StartCoroutine(base.DestroyPrefabCoroutine());
    }

    void OnDestroy()
    {
        base.DestroyPrefabCoroutine();
    }

    public void SetDefaultObject(GameObject defObject)
    {
        if (defaultObject != null)
        {
            Destroy(defaultObject);
        }

        defaultObject                = defObject;
        defaultObject.transform.parent = transform;
        assetReady = true;
    }

    public override void ResetProxy()
    {
        base.ResetProxy();
    }
}
