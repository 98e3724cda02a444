/*
 * Swaps a placeholder object for a prefab loaded by the PrefabProxy base class.
 * ChangeAssetCoroutine runs the base load, then polls assetReady once per frame and returns only
 * once it is true. ProcessAsset destroys the placeholder, then starts the base prefab destruction
 * and base processing as separate coroutines without waiting for either.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PrefabInflator))]
public class MapProxy : PrefabProxy
{
    
    public GameObject defaultObject;
    
    public override IEnumerator ChangeAssetCoroutine (string assetName, int bundleId)
    {
        yield return StartCoroutine(base.ChangeAssetCoroutine(assetName, bundleId));
        
        while(!assetReady)
            yield return 0;        
    }
    
    protected override IEnumerator ProcessAsset (GameObject p)
    {
        if(defaultObject!=null)
            Destroy (defaultObject);       
        StopCoroutine("DestroyPrefabCoroutine");
        StartCoroutine(base.DestroyPrefabCoroutine());
        StartCoroutine(base.ProcessAsset(p));        
        yield break;
    }
    
    public void SetDefaultObject(GameObject defObject)
    {
        if(defaultObject!=null)
            Destroy (defaultObject);
        // A null defObject throws on the next line, after the old placeholder has already been
        // destroyed.
        defaultObject = defObject;
        defaultObject.transform.parent = transform;
        assetReady=true;   
    }
    
    public override void ResetProxy ()
    {
        base.ResetProxy();
    }
    
    protected override IEnumerator DestroyPrefabCoroutine()
    {
        yield return 0;
        yield return 0;
        StartCoroutine(base.DestroyPrefabCoroutine());
    }
    
     void OnDestroy() 
    {
        base.DestroyPrefabCoroutine();
    }
     
     
}
