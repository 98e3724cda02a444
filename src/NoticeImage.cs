/*
 * Keeps the notice sprite hidden until a downloaded image is applied, and sets pixelsPerMeter to
 * 5.2 for little images before the base build sizes the sprite.
 */
using System.Collections;
using UnityEngine;

public class NoticeImage : RemoteImageBehaviour
{
	[SerializeField]
	private bool _isLittleImage;

	protected override void Awake()
	{
		base.Awake();
		base.ImageSprite.renderer.enabled = false;
	}

	protected override IEnumerator SetImage(Texture2D image)
	{
		if (_isLittleImage)
		{
			base.ImageSprite.spriteCollectionSize.pixelsPerMeter = 5.2f;
		}
		yield return StartCoroutine(base.SetImage(image));
		base.ImageSprite.renderer.enabled = true;
	}
}
