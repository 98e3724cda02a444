/*
 * Displays one creature reward tied to friend invites: its name, rarity icon, invite target, an
 * unlocked marker and the creature asset itself. Awake hides the decorative parts. The Init
 * coroutine reveals them and hides the loading object only after the creature asset has finished
 * loading. The stored id and callback let SelectButton report which creature was chosen.
 */
using UnityEngine;
using System;
using System.Collections;

public class FacebookRewardBehaviour : MonoBehaviour
{
	[SerializeField] private GameObject _loading;
	[SerializeField] private tk2dTextMesh _inviteCount;
	[SerializeField] private tk2dTextMesh _creatureName;
	[SerializeField] private GameObject _unlockedSprite;
	[SerializeField] private Creature2DProxy _creature;
	[SerializeField] private GameObject _shadow;
	[SerializeField] private tk2dSprite _raritySprite;
	
	public Creature2DProxy Creature {
		get {
			return _creature;
		}
	}

	string characterDmId;
	Action<string> buttonCb;

	private void Awake ()
	{
		_unlockedSprite.gameObject.SetActive(false);
		_raritySprite.gameObject.SetActive(false);
		_creatureName.gameObject.SetActive(false);
		_shadow.SetActive(false);
	}
	
	public IEnumerator Init (CharacterDataModel characterDm, int inviteCount, int inviteSuccess, Action<string> buttonCb, string layerName = "FriendComponent")
	{
		this.buttonCb = buttonCb;
		characterDmId = characterDm.id;

		_creatureName.text = characterDm.name;
        _creatureName.Commit();
		
		SetRarityIcon(characterDm.rarity);
		
		// The marker shows once successful invites reach the target, e.g. 3 of 3 shows it while 2
		// of 3 does not.
		_unlockedSprite.gameObject.SetActive((inviteSuccess >= inviteCount));

		_inviteCount.text = inviteCount.ToString ();
        _inviteCount.Commit();
        yield return StartCoroutine(_creature.ChangeAssetCoroutine("Creature_" + characterDm.id + ".prefab", characterDm.bundleId));
		
		// The layer defaults to "FriendComponent"; callers can pass another name so the creature
		// renders under a different camera mask.
		_creature.Prefab.gameObject.layer = LayerMask.NameToLayer(layerName);
		
		_loading.SetActive(false);
		_raritySprite.gameObject.SetActive(true);
		_creatureName.gameObject.SetActive(true);
		_shadow.SetActive(true);
	}

	private void SetRarityIcon (CharacterDataModel.RarityType rarityType)
	{
		// The sprite name is built from the rarity enum's name, e.g. a value X gives
		// "RarityIcon_XSmall"; the sprite collection must contain that name.
		int  spriteId = _raritySprite.GetSpriteIdByName ("RarityIcon_" + rarityType.ToString () + "Small");
		_raritySprite.SetSprite (spriteId);
	}
	
	private void SelectButton () {
		if (buttonCb != null)
			buttonCb (characterDmId);
	}
}
