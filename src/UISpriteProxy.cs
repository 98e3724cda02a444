/*
 * Swaps a UISprite to a sprite from a loaded atlas. ChangeAsset returns the sprite to its
 * first-seen state and starts UpdateAsset; ProcessAsset then crossfades with HOTween or swaps at
 * once.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteProxy : BaseProxy<UIAtlas>
{
	private string	spriteName;
	
	private UIAtlas.Sprite originalAtlasSprite = null;
	private int originalDepth = 0;
	private UISprite uiSprite = null;
	
	public UISpriteProxy()
		: base()
	{}
	
	public void ChangeAsset(string spriteName, string assetName, int bundleId)
	{
		// The first call records the sprite and depth that every later call resets to.
		if (uiSprite == null)
		{
			uiSprite = GetComponent<UISprite>();
			originalAtlasSprite = uiSprite.sprite;
			originalDepth = uiSprite.depth;
		}
		
		this.spriteName = spriteName;
		this.assetName = assetName;
		this.bundleId = bundleId;
		StopAllCoroutines();
		
		// Reset UIsprites to default before fading in the new asset
		HOTween.Kill(uiSprite);
		uiSprite.sprite = originalAtlasSprite;	
		uiSprite.alpha = 1;
		uiSprite.depth = originalDepth;
		
		// A null name or bundleId -1 only resets the sprite without loading.
		if (spriteName != null && assetName != null && bundleId != -1)
		{
			StartCoroutine(UpdateAsset(true));
		}
	}
	
	protected override IEnumerator ProcessAsset(UIAtlas atlas)
	{
		// The crossfade runs only when active and more than 0.02 s of real time has passed since
		// startTime.
		if (this.gameObject.activeInHierarchy && Time.realtimeSinceStartup - startTime > 0.02f)
		{
			//	crossfade
			yield return StartCoroutine(HOTween.To(uiSprite, 0.15f, "alpha", 0).WaitForCompletion());
			uiSprite.depth--;
			uiSprite.atlas		= atlas;
			// Drops the extension: "btn_ok.png" becomes "btn_ok".
			uiSprite.spriteName	= spriteName.Remove(spriteName.LastIndexOf("."));
			HOTween.To(uiSprite, 0.15f, "alpha", 1);
		}
		else
		{
			//	instant swap
			uiSprite.depth--;
			uiSprite.atlas		= atlas;
			uiSprite.spriteName	= spriteName.Remove(spriteName.LastIndexOf("."));
		}
		
	}
}
