/*
 * Caches the tk2dSprite component, which is required, during Awake.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class VisualMap : MonoBehaviour
{
    private tk2dSprite _sprite;

    void Awake()
    {
        _sprite = (tk2dSprite) GetComponent(typeof(tk2dSprite));
    }
}
