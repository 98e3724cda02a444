/*
 * Shows a creature avatar inside a list row button: Init starts a coroutine that displays a
 * placeholder, discards any avatar already loaded, loads the character's avatar prefab through the
 * proxy, then hides the placeholder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreatureItemBehaviour : UIButton
{
    [SerializeField]
    private GameObject _characterAvatarPlaceHolder;

    [SerializeField]
    private PrefabProxy _characterAvatar;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Update()
    {
        base.Update();
    }

    public void Init(CharacterDataModel characterDM)
    {
        StartCoroutine(LoadAvatarCoroutine(characterDM.id, characterDM.bundleId));
    }

    IEnumerator LoadAvatarCoroutine(string characterId, int bundleId)
    {
        _characterAvatarPlaceHolder.SetActive(true);
        if (_characterAvatar.Prefab != null)
        {
            // Destroying the old instance keeps a reused row from showing the previous character
            // while the new one loads.
            Destroy(_characterAvatar.Prefab.gameObject);
        }

        yield return StartCoroutine(_characterAvatar.ChangeAssetCoroutine("Creature_" + characterId + "_Avatar.prefab", bundleId));
        _characterAvatar.Prefab.layer = LayerMask.NameToLayer("List");
        _characterAvatarPlaceHolder.SetActive(false);
    }
}
