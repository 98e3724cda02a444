/*
 * Sets the sprite's pixels per meter from the texture width before passing the image to the base
 * class: 1.3 for 50 pixels wide, 0.21 for 8 pixels wide and 3.3 otherwise.
 */
using System.Collections;
using UnityEngine;

public class UIFriendImage : RemoteImageBehaviour
{
    protected override IEnumerator SetImage(Texture2D image)
    {
        if(image.width == 50)// ResultsPopup All Friends avatar
            ImageSprite.spriteCollectionSize.pixelsPerMeter = 1.3f;
        else if (image.width == 8)
            ImageSprite.spriteCollectionSize.pixelsPerMeter = 0.21f;
        else
            ImageSprite.spriteCollectionSize.pixelsPerMeter = 3.3f;
        
        yield return StartCoroutine(base.SetImage(image));
    }
}
