/*
 * One item slot in the match's item bar. Init picks coloured and grey sprite ids from the item
 * type, and EnableButton swaps between them while turning the collider on or off. A click spends
 * one of the item, reports it to MatchManager and the opponent, disables the slot and asks
 * PVPComponent to run the item at this slot's index.
 */
using UnityEngine;

public class UIPVPItemButton : MonoBehaviour 
{
	[SerializeField]
	private tk2dSprite _icon;
	[SerializeField]
	private tk2dButton _button;
	
	[SerializeField]
	private UIPVPItemButtonCollection _buttonCollection;
	private int _enableId;
	private int _disabledId;
	public PVPItemBase.ItemType _type;
	public GameObject target;
	public GameObject goPVPFeedback;

	private int _index;

	public int Index
	{
		get{
			return this._index;
		}
		set{
			this._index = value;
		}
	}

	public PVPItemBase.ItemType Type
	{
		get{
			return this._type;
		}
	}

	private void Start () 
	{
		
	}
	public void Init(PVPItemBase.ItemType type, bool enabled = true)
	{   
        // During the tutorial only the collider is turned off, and the type is left unchanged.
        if (!TutorialState.IsDone)
        {
            this.collider.enabled = false;
            return;
        }
	
		this._type = type;
		if(this._type != PVPItemBase.ItemType.None)
		{	
			// Sprite names follow the type name, as "ItemIcon_<type>" and "ItemIcon_<type>Grey".
			this._enableId = this._icon.GetSpriteIdByName("ItemIcon_" + type.ToString());
			this._disabledId = this._icon.GetSpriteIdByName("ItemIcon_" + type.ToString()+"Grey");	
			this._icon.gameObject.SetActive(true);	
		}
		else
		{
			this._icon.gameObject.SetActive(false);
		}
		this.EnableButton(enabled);
	}
	public void EnableButton(bool enable)
	{
		if(enable)
		{
			this._icon.spriteId = this._enableId;
			this.collider.enabled = true;
		}
		else
		{
			this._icon.spriteId = this._disabledId;
			this.collider.enabled = false;
		}
	}

	public void OnClick()
	{	
		// The key is the numeric enum value as text, for example "3" for value 3, and the same key
		// is sent to MatchManager.
		string key = ((int)this._type).ToString();
		int quantity = Singleton<UserProfileManager>.instance.UserProfile.itemsQuantity[key];
		// If this click spends the last one, the item leaves the current list.
		if(quantity - 1 == 0)
		{
			Singleton<MatchManager>.instance.RemovePvpItemToCurrentList(key);
		}

		Singleton<MatchManager>.instance.UsePvpItemInMatch(key);
		Singleton<MatchManager>.instance.SendItem(((int)this._type).ToString());

		this.EnableButton(false);
		this._buttonCollection.Controller.UseItem(this._index);
	}
}
