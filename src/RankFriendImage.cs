/*
 * Picks the sprite's pixelsPerMeter from the texture width, 0.375 only for exactly 50 pixels and
 * 1.0 otherwise, before the base class applies the image.
 */
using UnityEngine;
using System.Collections;

public class RankFriendImage : RemoteImageBehaviour
{
    protected override IEnumerator SetImage(Texture2D image)
    {
        if (image.width == 50)
        {
            ImageSprite.spriteCollectionSize.pixelsPerMeter = 0.375f;
        }
        else
        {
            ImageSprite.spriteCollectionSize.pixelsPerMeter = 1.0f;
        }

        yield return StartCoroutine(base.SetImage(image));
    }
}
