/*
 * Displays one shop entry and buys it when it is pressed. A caller assigns the properties (type,
 * id, name, description, currency, shop id, price) and then calls Init, which copies them into the
 * text meshes, picks the icons and greys the price if the balance is too low. Start subscribes
 * buttonCallback to the button press. A purchase goes through IAPManager, which receives the
 * not-enough callback; on success the resource change is animated before the success callback
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopItemBehaviour : UIButton
{
	[SerializeField]
	protected tk2dTextMesh _nameTextMesh;

	[SerializeField]
	protected tk2dTextMesh _descriptionTextMesh;

	[SerializeField]
	protected tk2dTextMesh _priceTextMesh;

	[SerializeField]
	protected tk2dSprite _itemIcon;

	[SerializeField]
	protected tk2dSprite _currencyIcon;

	protected string _itemType;

	protected string _itemId;

	protected string _itemName;

	protected string _itemDescription;

	protected int _price;

	protected int _shopId;

	protected ShopDataModel.ShopItemType _shopItemType;

	protected int _currentCurrency;

	protected PurchaseCurrency _currencyType;

	protected Action<PurchaseCurrency> _notEnoughCallback;

	protected Action _onSuccessCallback;

	private Dictionary<string, string> _textStrings;

	private Color normalColor;

	public string ItemType
	{
		set
		{
			this._itemType = value;
		}
	}

	public ShopDataModel.ShopItemType ShopItemType
	{
		set
		{
			this._shopItemType = value;
		}
	}

	public string ItemId
	{
		get
		{
			return this._itemId;
		}
		set
		{
			this._itemId = value;
		}
	}

	public string ItemName
	{
		set
		{
			this._itemName = value;
		}
	}

	public string ItemDescription
	{
		set
		{
			this._itemDescription = value;
		}
	}

	public PurchaseCurrency CurrencyType
	{
		set
		{
			this._currencyType = value;
		}
	}

	public int ShopID
	{
		set
		{
			this._shopId = value;
		}
	}

	public int Price
	{
		set
		{
			this._price = value;
		}
	}

	public override void Awake()
	{
		// The original price color is saved before any greying so SetCurrencyColor can restore it.
		this.normalColor = this._priceTextMesh.color;
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		base.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate(this.buttonCallback);
		this._textStrings = new Dictionary<string, string>();
		this.OnLocalize();
	}

	public override void Update()
	{
		base.Update();
	}

	public virtual void Init(Action<PurchaseCurrency> notEnoughCallback, Action onSuccessCallback = null)
	{
		// Stops any purchase animation still running from an earlier setup before new data is
		// shown.
		base.StopAllCoroutines();
		this._priceTextMesh.gameObject.transform.localPosition = Vector3.zero;
		this._nameTextMesh.text = this._itemName;
		this._nameTextMesh.Commit();
		this._descriptionTextMesh.text = this._itemDescription;
		this._descriptionTextMesh.Commit();
		this._priceTextMesh.text = this._price.ToString();
		this._priceTextMesh.Commit();
		this.SetCurrencyImage();
		this.SetItemImage();
		// The balance must be read before SetCurrencyColor compares it with the price.
		this.SetCurrentCurrency();
		this.SetCurrencyColor();
		this._notEnoughCallback = notEnoughCallback;
		this._onSuccessCallback = onSuccessCallback;
	}

	private void OnLocalize()
	{
		this._textStrings.Add("ui_title_buy_result", Singleton<LocalizationManager>.instance.Get("ui_title_buy_result"));
		this._textStrings.Add("ui_title_notification", Singleton<LocalizationManager>.instance.Get("ui_title_notification"));
		this._textStrings.Add("ui_body_not_enough_resources", Singleton<LocalizationManager>.instance.Get("ui_body_not_enough_resources", new object[]
		{
			"resourceType"
		}));
		this._textStrings.Add("ui_sorry", Singleton<LocalizationManager>.instance.Get("ui_sorry"));
		this._textStrings.Add("ui_not_implemented", Singleton<LocalizationManager>.instance.Get("ui_not_implemented"));
		this._textStrings.Add("ui_mobacoins", Singleton<LocalizationManager>.instance.Get("ui_mobacoins"));
		this._textStrings.Add("ui_food", Singleton<LocalizationManager>.instance.Get("ui_food"));
		this._textStrings.Add("ui_crystals", Singleton<LocalizationManager>.instance.Get("ui_crystals"));
		this._textStrings.Add("ui_ok", Singleton<LocalizationManager>.instance.Get("ui_ok"));
	}

	private void SetCurrencyImage()
	{
		string text = "BtnIcon_";
		switch (this._currencyType)
		{
		case PurchaseCurrency.Food:
			text += "Food";
			break;
		case PurchaseCurrency.Crystals:
			// Crystals use the Money icon; any other currency value leaves the name as the bare
			// prefix.
			text += "Money";
			break;
		}
		int spriteIdByName = this._currencyIcon.GetSpriteIdByName(text);
		this._currencyIcon.SetSprite(spriteIdByName);
	}

	protected virtual void SetItemImage()
	{
		int num = this._itemIcon.GetSpriteIdByName("ShopIcon_" + this._itemType + "_" + this._shopId);
		// A missing shop-specific icon falls back to variant 0: type Food with shop id 3 tries
		// ShopIcon_Food_3, and if that lookup yields 0, ShopIcon_Food_0.
		if (num == 0)
		{
			num = this._itemIcon.GetSpriteIdByName("ShopIcon_" + this._itemType + "_" + 0);
		}
		this._itemIcon.SetSprite(num);
	}

	public void SetCurrentCurrency()
	{
		switch (this._currencyType)
		{
		case PurchaseCurrency.Food:
			this._currentCurrency = Singleton<UserProfileManager>.instance.UserProfile.foodCount;
			break;
		case PurchaseCurrency.Crystals:
			this._currentCurrency = Singleton<UserProfileManager>.instance.UserProfile.moneyCount;
			break;
		}
	}

	public void SetCurrencyColor()
	{
		Color color = this.normalColor;
		// A price of 300 against a balance of 250 shows grey; equal amounts keep the normal color.
		if (this._price > this._currentCurrency)
		{
			color = Color.grey;
		}
		this._priceTextMesh.color = color;
		this._priceTextMesh.Commit();
	}

	private void buttonCallback(tk2dButton source)
	{
		// The item id sent is the lowercased enum name, for example Pvp becomes pvp.
		string itemId = this._shopItemType.ToString().ToLower();
		IAPManager.PurchaseItem(this._price, itemId, this._shopId, this._currencyType, delegate
		{
			this._notEnoughCallback(this._currencyType);
		}, delegate(IAPManager.Result error, string characterID, string instanceID)
		{
			// Only Success starts the animation; Error and any other result do nothing here.
			if (error != IAPManager.Result.Error)
			{
				if (error == IAPManager.Result.Success)
				{
					base.StartCoroutine(this.PurchaseSuccessCoroutine());
				}
			}
		});
	}

	private IEnumerator PurchaseSuccessCoroutine()
	{
		// A Pvp purchase animates food being spent from the currency icon by the price; every
		// other type animates the bought resource being added from the item icon.
		if (this._shopItemType == ShopDataModel.ShopItemType.Pvp)
		{
			if (BasicMenuController.Instantiated)
			{
				yield return base.StartCoroutine(BasicMenuController.instance.UseResource(this.viewCamera.WorldToScreenPoint(this._currencyIcon.gameObject.transform.position), ShopDataModel.ShopItemType.Food, this._price, true));
			}
		}
		else if (BasicMenuController.Instantiated)
		{
			yield return base.StartCoroutine(BasicMenuController.instance.AddResource(this.viewCamera.WorldToScreenPoint(this._itemIcon.gameObject.transform.position), this._shopItemType, this._price, true));
		}
		// The success callback is optional and runs after the animation, or at once when no menu
		// controller exists.
		if (this._onSuccessCallback != null)
		{
			this._onSuccessCallback();
		}
		yield break;
	}
}
