/*
 * Shows a loading sprite while a texture at a URL is fetched into the RemoteImages cache, then
 * swaps in the image sprite. The URL in use is released from the cache when it is replaced, on
 * Reset and on destroy.
 */
using System.Collections;
using UnityEngine;

public class RemoteImageBehaviour : MonoBehaviour
{
	[SerializeField]
	private tk2dSpriteFromTexture _imageSprite;

	[SerializeField]
	private tk2dSprite _loadingSprite;

	private string currentURL = string.Empty;

	public tk2dSpriteFromTexture ImageSprite
	{
		get
		{
			return _imageSprite;
		}
		set
		{
			_imageSprite = value;
		}
	}

	protected virtual void Awake()
	{
		_imageSprite.gameObject.SetChildrenActiveRecursively(false);
	}

	protected virtual void OnDestroy()
	{
		RemoteImages.RemoveFromCache(currentURL);
	}

	public void Reset()
	{
		RemoteImages.RemoveFromCache(currentURL);
		currentURL = string.Empty;
		// Stops coroutines running on this behaviour, such as the cache and SetImage steps started
		// here.
		StopAllCoroutines();
		_loadingSprite.gameObject.SetChildrenActiveRecursively(true);
		_imageSprite.gameObject.SetChildrenActiveRecursively(false);
	}

	public IEnumerator ChangeImageCoroutine(string url)
	{
		if (!string.IsNullOrEmpty(currentURL))
		{
			RemoteImages.RemoveFromCache(currentURL);
		}
		currentURL = url;
		yield return StartCoroutine(RemoteImages.CacheFromUrl(url));
		Texture2D t2d = RemoteImages.GetFromCache(url);
		yield return StartCoroutine(SetImage(t2d));
	}

	protected virtual IEnumerator SetImage(Texture2D image)
	{
		_imageSprite.texture = image;
		_imageSprite.ForceBuild();
		tk2dSprite sprite = _imageSprite.gameObject.GetComponent<tk2dSprite>();
		sprite.scale = new Vector3(1f, 1f, 1f);
		_loadingSprite.gameObject.SetChildrenActiveRecursively(false);
		_imageSprite.gameObject.SetChildrenActiveRecursively(true);
		// After a short wait, the generated sprite collection is moved under this object, so
		// destroying this object also destroys it.
		yield return new WaitForSeconds(0.1f);
		sprite.Collection.gameObject.transform.parent = base.transform;
		yield return 1;
	}
}
