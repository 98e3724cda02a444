using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup that sells one resource (food, coffee or crystals): a row for each shop entry of that
/// type, cheapest first. A purchase closes the popup and calls callback; the dismiss button calls
/// dismissCallback. When the player cannot pay, the popup closes and the popup for the missing
/// currency opens instead.
/// </summary>
public class BuyResourcesPopUpController : PopupController
{
	private static Dictionary<ShopDataModel.ShopItemType, string> _purchaseSounds = new Dictionary<ShopDataModel.ShopItemType, string>
	{
		{ ShopDataModel.ShopItemType.Food, ResourcesPath.SfxReceiveFood },
		{ ShopDataModel.ShopItemType.Stamina, ResourcesPath.SfxCoffeeSip },
		{ ShopDataModel.ShopItemType.Crystal, ResourcesPath.SfxReceiveCrystals }
	};

	[SerializeField]
	private List<ShopItemBehaviour> _items;

	private Model _localModel;

	protected override IEnumerator Start()
	{
		_localModel = model as Model;
		ConfigureItems();
		yield return StartCoroutine(base.Start());
	}

	public override void OnBackButton()
	{
		OnDismissButton();
	}

	private void ConfigureItems()
	{
		List<ShopDataModel> shopItems = new List<ShopDataModel>();
		foreach (ShopDataModel shopItem in CacheManager.shopDM.Values)
		{
			if (shopItem.itemType == _localModel.shopType)
			{
				shopItems.Add(shopItem);
			}
		}
		shopItems.Sort((a, b) => a.price.CompareTo(b.price));

		// Rows beyond the shop entries are hidden.
		for (int i = 0; i < _items.Count; i++)
		{
			_items[i].gameObject.SetActive(i < shopItems.Count);
			if (i < shopItems.Count)
			{
				_items[i].ItemId = shopItems[i].itemId;
				_items[i].ItemName = shopItems[i].name;
				_items[i].ItemDescription = shopItems[i].description;
				_items[i].ItemType = shopItems[i].itemType.ToString();
				_items[i].ShopItemType = shopItems[i].itemType;
				_items[i].ShopID = Convert.ToInt32(shopItems[i].id);
				_items[i].CurrencyType = shopItems[i].paymentType;
				_items[i].Price = shopItems[i].price;
				_items[i].Init(NotEnoughCurrency, PurchaseSuccess);
			}
		}
	}

	private void PurchaseSuccess()
	{
		AudioClip clip = (AudioClip)Resources.Load(_purchaseSounds[_localModel.shopType], typeof(AudioClip));
		Singleton<AudioManager>.instance.PlaySfx(clip);
		OnUICloseReady = _localModel.callback;
		OnCloseButton();
	}

	private void NotEnoughCurrency(PurchaseCurrency currencyType)
	{
		OnUICloseReady = delegate
		{
			PopupDataModel.ShowCurrencyPopup(ShopDataModel.ConvertFromCurrencyType(currencyType), _localModel.callback, _localModel.dismissCallback);
		};
		OnCloseButton();
	}

	private void OnDismissButton()
	{
		if (_localModel.dismissCallback != null)
		{
			_localModel.dismissCallback();
		}
		OnCloseButton();
	}

	public class Model : PopupDataModel
	{
		public ShopDataModel.ShopItemType shopType;

		public Action callback;

		public Action dismissCallback;
	}
}
