using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Gift inbox popup; lists the user's gifts and claims them all at once.
/// </summary>
public class GiftPopUpController : PopupController 
{
    public class Model : PopupDataModel
    {
        public Action dismissCB;
        public Action acceptCB;
    }

    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private GameObject _giftListGameObject;

    [SerializeField]
    private ScrollableList _giftScrollableList;

    [SerializeField]
    private tk2dTextMesh _noGiftText;
    
    [SerializeField]
    private UIButton _claimAllButton;

    private bool _isDestroyed;
    private Model _localModel;

    private Dictionary<string, string> _textStrings;

    protected override IEnumerator Start()
    {
        _localModel = model as Model;

        // The localized strings must exist before Configure, since rows use them as the fallback
        // description.
        _textStrings = new Dictionary<string, string>();
        OnLocalize();

        Configure();

        yield return StartCoroutine(base.Start());
    }

    public override void OnBackButton()
    {
        OnDismissButton();
    }

    private void Configure()
    {
        _giftScrollableList.SetconfigureInstance (ConfigureGiftInstance);
        _giftScrollableList.ReloadData (UserProfileManager.instance.UserGift.Count);

        // With no gifts, the empty text shows and the claim-all button is hidden.
        if(UserProfileManager.instance.UserGift.Count == 0)
        {
            _noGiftText.gameObject.SetChildrenActiveRecursively(true);
            _claimAllButton.gameObject.SetChildrenActiveRecursively(false);
        }
        else
        {
            _noGiftText.gameObject.SetChildrenActiveRecursively(false);
            _claimAllButton.gameObject.SetChildrenActiveRecursively(true);
        }
    }

    private void OnLocalize()
    {
        _textStrings.Add("ui_gifts_description", LocalizationManager.instance.Get("ui_gifts_description"));
    }

    private void ConfigureGiftInstance(Transform row, int i)
    {
        var giftDm = UserProfileManager.instance.UserGift[i];

        var item = row.GetComponent<GiftItemBehaviour>();
        item.Id = giftDm.id;
        item.GiftType = CacheManager.giftDm[giftDm.id].giftType;
        item.CountGift = CacheManager.giftDm[giftDm.id].value;
        item.FriendName = giftDm.fromUserName;
        // Gifts without their own description use the localized default.
        item.GiftDescription = giftDm.description != null ? giftDm.description : _textStrings["ui_gifts_description"];
        item.viewCamera = _giftScrollableList.camera;

        // Thumbnail URL is built as Server + "/user/<sender id>/thumb"; a null achievement key
        // means the row shows a friend gift.
        item.Init(AppConfig.Server + "/user/" + giftDm.fromUserId + "/thumb", giftDm.achievementKey);
    }

    private void OnAcceptAll()
    {
        // Input stays blocked until the server answers and the resource animations have started.
        UIBlocker.StartBlockingInput();
        SessionManager.instance.ClaimGift(delegate(ServerUtilities.GiftResponse resp)
            {
                if (resp.error != null)
                {
                    // On error, input is released and the gift list is left unchanged.
                    UIBlocker.StopBlockingInput();
                    return;
                }

                StartCoroutine(OnAcceptAllCoroutine(resp));
            });
    }

    IEnumerator OnAcceptAllCoroutine(ServerUtilities.GiftResponse resp)
    {
        if (BasicMenuController.Instantiated)
        {
            // Claimed counts are summed per resource type so each type animates once; two food
            // gifts of 3 and 5 give one Food entry of 8.
            Dictionary<ShopDataModel.ShopItemType, int> itemTypeDictionary = new Dictionary<ShopDataModel.ShopItemType, int>();

            foreach (var giftResp in resp.gifts.Values)
            {
                ShopDataModel.ShopItemType shopItemType = ShopDataModel.ShopItemType.None;
                switch (CacheManager.giftDm[giftResp.id].giftType)
                {
                    case GiftDataModel.GiftType.Crystal:
                        shopItemType = ShopDataModel.ShopItemType.Crystal;
                        break;

                    case GiftDataModel.GiftType.Coffe:
                        shopItemType = ShopDataModel.ShopItemType.Stamina;
                        break;

                    case GiftDataModel.GiftType.Food:
                        shopItemType = ShopDataModel.ShopItemType.Food;
                        break;

                    case GiftDataModel.GiftType.Character:
                        shopItemType = ShopDataModel.ShopItemType.Character;
                        break;
                }

                // Gift types with no shop mapping, such as PvpItem, are claimed but not animated.
                if (shopItemType != ShopDataModel.ShopItemType.None)
                {
                    if (itemTypeDictionary.ContainsKey(shopItemType))
                    {
                        itemTypeDictionary[shopItemType] +=  giftResp.count;
                    }
                    else
                    {
                        itemTypeDictionary.Add(shopItemType,  giftResp.count);
                    }
                }
            }

            foreach (KeyValuePair<ShopDataModel.ShopItemType, int> kvp in itemTypeDictionary)
            {
                StartCoroutine(BasicMenuController.instance.AddResource(_camera.WorldToScreenPoint (_claimAllButton.gameObject.transform.position), kvp.Key, kvp.Value));
            }
        }
        UIBlocker.StopBlockingInput();

        if (resp.gifts.Values.Count > 0)
        {
            // Waits one second for the resource animations before the list reloads.
            yield return new WaitForSeconds(1f);
        }

        var updatedUserGift = new List<ServerUtilities.GiftsDataModel>();
        var giftTypeList = new List<GiftDataModel.GiftType>();
        foreach (var giftDm in UserProfileManager.instance.UserGift)
        {
            // Gifts the server did not return stay in the inbox; their types decide which warning
            // is shown.
            if(!resp.gifts.ContainsKey(giftDm._id))
            {
                updatedUserGift.Add(giftDm);

                if (CacheManager.giftDm.ContainsKey(giftDm.id))
                {
                    var giftType = CacheManager.giftDm[giftDm.id].giftType;
                    giftTypeList.Add(giftType);
                }
            }
        }

       
        UserProfileManager.instance.UserGift = updatedUserGift;
        _giftScrollableList.ReloadData (UserProfileManager.instance.UserGift.Count);


        if(UserProfileManager.instance.UserGift.Count == 0)
        {
            _noGiftText.gameObject.SetChildrenActiveRecursively (true);
            _claimAllButton.gameObject.SetChildrenActiveRecursively (false);

            // acceptCB runs only when every gift was claimed.
            if (_localModel.acceptCB != null)
            {
                _localModel.acceptCB();
            }
            yield break;
        }
        else
        {
            PopupDataModel popup = null;

            // Crystal failures take precedence over coffee failures; only one popup is shown.
            if(giftTypeList.Contains(GiftDataModel.GiftType.Crystal))    
            {
                popup = PopupDataModel.ErrorClaimingCrystals();
            }
            else if(giftTypeList.Contains(GiftDataModel.GiftType.Coffe))
            {
                popup = PopupDataModel.MaxCoffeeReached();
            }

            if(popup != null)
            {
                PopupManager.ShowPopup(popup);
            }

        }

    }


    private void OnDismissButton()
    {
        if (_localModel.dismissCB != null)
        {
            _localModel.dismissCB();
        }

        OnCloseButton();
    }

    /// <summary>
    /// The gift list object is destroyed explicitly, once.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (!_isDestroyed)
        {
            Destroy(_giftListGameObject);
            _isDestroyed = true;
        }
    }
}
