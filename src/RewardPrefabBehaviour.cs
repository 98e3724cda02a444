/*
 * Displays one reward as an icon, an amount and a description. Set RewardAmount, RewardType and
 * RewardID, then call Init, which loads localized strings into a fresh dictionary and picks the
 * sprite and text for the type.
 */
using UnityEngine;
using System.Collections.Generic;


public class RewardPrefabBehaviour : MonoBehaviour {

	[SerializeField]
	private tk2dTextMesh _rewardAmount;
	[SerializeField]
	private tk2dTextMesh _rewardDescription;
	[SerializeField]
	private tk2dSprite _rewardImage;
	private int _amount;
	private string _Id;
	private GiftDataModel.GiftType _itemType;
	private Dictionary<string, string> _textStrings;
	
	public int RewardAmount {
		get {
			return _amount;
		}
		set
		{
			_amount = value;
		}
	}
	
	public GiftDataModel.GiftType RewardType {
		get {
			return _itemType;
		}
		set
		{
			_itemType= value;
		}
	}

	public string RewardID {
		set
		{
			_Id = value;
		}
	}

	public tk2dSprite RewardImage {
		get {
			return _rewardImage;
		}
	}

	public void Init()
	{
		// A new dictionary each time lets Init run again without Add throwing on keys that are
		// already present.
		_textStrings = new Dictionary<string, string>();
		
		OnLocalize();
		
		// An amount of 1 or less hides the label instead of showing x1.
		if (_amount > 1)
		{
			_rewardAmount.text = "x"+_amount.ToString();
			_rewardAmount.Commit();
		}
		else
			_rewardAmount.gameObject.SetActive(false);
		
		switch (_itemType) {
		case GiftDataModel.GiftType.Coffe:
			_rewardImage.SetSprite(_rewardImage.GetSpriteIdByName("ItemIcon_Stamina"));
			// OnLocalize builds these keys from the enum's values, so a key exists only if
			// GiftType has a member with that integer value; otherwise the lookup throws.
			_rewardDescription.text = _textStrings["ui_unlock_gift_boss_description_"+3.ToString()];
			break;
		case GiftDataModel.GiftType.Food:
			_rewardImage.SetSprite(_rewardImage.GetSpriteIdByName("ItemIcon_Food"));
			_rewardDescription.text = _textStrings["ui_unlock_gift_boss_description_"+4.ToString()];
			break;
		case GiftDataModel.GiftType.Crystal:
			_rewardImage.SetSprite(_rewardImage.GetSpriteIdByName("ItemIcon_Crystal"));
			_rewardDescription.text = _textStrings["ui_unlock_gift_boss_description_"+5.ToString()];
			break;
		case GiftDataModel.GiftType.InventorySpace:
			_rewardImage.SetSprite(_rewardImage.GetSpriteIdByName("ItemIcon_InventoryIncreased"));
			_rewardDescription.text = _textStrings["ui_unlock_gift_boss_description_"+8.ToString()];
			break;
		case GiftDataModel.GiftType.CollectionSpace:
			_rewardImage.SetSprite(_rewardImage.GetSpriteIdByName("ItemIcon_NewThingies"));
			_rewardDescription.text = _textStrings["ui_unlock_gift_boss_description_"+9.ToString()];
			break;
		case GiftDataModel.GiftType.PvpItem:
			SetPvpItemImage();
			// For PvP items, RewardID is the key into the cached item data for the name and,
			// parsed as a number, also picks the icon.
			_rewardDescription.text = CacheManager.pvpItemDM[_Id].name;
			break;
		default:
			_rewardImage.SetSprite(_rewardImage.GetSpriteIdByName("ItemIcon_Gift"));
			_rewardDescription.text = _textStrings["ui_gifts_description"];
			break;
		}
		_rewardDescription.Commit();
	}

	void OnLocalize()
	{
		foreach (GiftDataModel.GiftType type in System.Enum.GetValues(typeof(GiftDataModel.GiftType)))
		{
			string stringType =	"ui_unlock_gift_boss_description_"+((int)type).ToString();
			_textStrings.Add(stringType, LocalizationManager.instance.Get(stringType));
		}
		
		
		_textStrings.Add("ui_gifts_description", LocalizationManager.instance.Get("ui_gifts_description"));
	}

	private void SetPvpItemImage()
	{
		// int.Parse throws on a non-numeric id. An id of 7 uses the name of ItemType value 7, or
		// just "7" if the enum has no such member, which gives the sprite name ItemIcon_7.
		string itemTypeName = ((PVPItemBase.ItemType)int.Parse(_Id)).ToString();
		_rewardImage.SetSprite(_rewardImage.GetSpriteIdByName("ItemIcon_" + itemTypeName));
	}
}
