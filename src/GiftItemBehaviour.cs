/*
 * List row button for one gift, showing either a friend's name and photo or an achievement's name,
 * plus a description, an amount and an icon chosen by gift type. Callers set the write-only
 * properties first, because Init reads the stored name, description, count and type. Init resets
 * the row's visibility on each call. The Character case switches to a coroutine that fetches the
 * character data if it is not cached and then loads its avatar. Pvp items take their icon name
 * from the item type enum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiftItemBehaviour : tk2dButton
{
    [SerializeField]
    private Thumbnail _friendPhoto;

    [SerializeField]
    private tk2dTextMesh _playerNameText;

    [SerializeField]
    private tk2dTextMesh _giftDescriptionText;

    [SerializeField]
    private tk2dTextMesh _countGiftText;

    [SerializeField]
    private tk2dSprite _giftImage;

    [SerializeField]
    private UICharacterAvatar _characterAvatar;

    [SerializeField]
    private GameObject _amountContainer;

    [SerializeField]
    private GameObject _friendsContainer;

    [SerializeField]
    private GameObject _achievementsContainer;

    private string _friendId;
    private string _friendName;
    private string _giftDescription;
    private int _countGift;
    private GiftDataModel.GiftType _itemType;

    public string FriendId
    {
        set
        {
            _friendId = value;
        }
    }

    public string FriendName
    {
        set
        {
            _friendName = value;
        }
    }

    public string GiftDescription
    {
        set
        {
            _giftDescription = value;
        }
    }

    public int CountGift
    {
        set
        {
            _countGift = value;
        }
    }

    public GiftDataModel.GiftType GiftType
    {
        set
        {
            _itemType = value;
        }
    }

    public override void Awake()
    {
        base.Awake();
        this.ButtonPressedEvent += claimButtonCallback;
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// A non-null achievementKey selects the achievement layout and its cached name; otherwise the
    /// friend layout is used, with the FriendName value and a photo loaded from thumbnailUrl.
    /// </summary>
    public void Init(string thumbnailUrl, string achievementKey)
    {
        // Stopping coroutines cancels a photo or avatar load still running for the previous gift
        // when the row is reused, and the next lines restore the default layout that the Character
        // case changes.
        StopAllCoroutines();

        _friendPhoto.Reset();
        _giftImage.gameObject.SetActive(true);
        _characterAvatar.gameObject.SetActive(false);
        _amountContainer.SetActive(true);

        if (achievementKey != null)
        {
            _friendsContainer.SetActive(false);
            _achievementsContainer.SetActive(true);

            _playerNameText.text = CacheManager.achievementDm[achievementKey].name;
        }
        else
        {
            _friendsContainer.SetActive(true);
            _achievementsContainer.SetActive(false);

            _playerNameText.text = _friendName;

            if (_friendPhoto != null)
            {
                StartCoroutine(_friendPhoto.ChangeImageCoroutine(thumbnailUrl));
            }
        }

        _playerNameText.Commit();

        _giftDescriptionText.text = _giftDescription;
        _giftDescriptionText.Commit();

        _countGiftText.text = _countGift.ToString();
        _countGiftText.Commit();

        switch (_itemType)
        {
            case GiftDataModel.GiftType.Coffe:
                _giftImage.SetSprite(_giftImage.GetSpriteIdByName("ItemIcon_Stamina"));
                break;

            case GiftDataModel.GiftType.Food:
                _giftImage.SetSprite(_giftImage.GetSpriteIdByName("ItemIcon_Food"));
                break;

            case GiftDataModel.GiftType.Crystal:
                _giftImage.SetSprite(_giftImage.GetSpriteIdByName("ItemIcon_Crystal"));
                break;

            case GiftDataModel.GiftType.PvpItem:
                SetPvpItemImage();
                break;

            case GiftDataModel.GiftType.Character:
                StartCoroutine(SetCharacterAvatar());
                break;

            // Any other gift type falls back to the generic gift icon.
            default:
                _giftImage.SetSprite(_giftImage.GetSpriteIdByName("ItemIcon_Gift"));
                break;
        }
    }

    IEnumerator SetCharacterAvatar()
    {
        _amountContainer.SetActive(false);
        _giftImage.gameObject.SetActive(false);
        _characterAvatar.gameObject.SetActive(true);

        // Id is the gift id, and the gift's objectId names the character.
        if (CacheManager.giftDm.ContainsKey(Id))
        {
            var characterId = CacheManager.giftDm[Id].objectId.ToString();

            var isCached = false;
            if (!CacheManager.characterDM.ContainsKey(characterId))
            {
                DataModelQueue.GetSingle<CharacterDataModel>(characterId, (response) =>
                {
                    // The key is checked again because another row may have cached the same
                    // character while this request was pending.
                    if(!CacheManager.characterDM.ContainsKey(response.id))
                    {
                        CacheManager.characterDM.Add(response.id, response);
                    }
                    isCached = true;
                });
            }
            else
            {
                isCached = true;
            }

            // Polls once per frame until the cached branch or the request callback sets isCached,
            // so the lookups below find the character.
            while (!isCached)
            {
                yield return 0;
            }

            var assetId = CacheManager.characterDM[characterId].AvatarAssetId;
            var bundleId = CacheManager.characterDM[characterId].bundleId;
            
            _characterAvatar.LoadAvatar(assetId, bundleId);
        }
        else
        {
            Log.Warning("Character gift ID : " + Id + " doesnt exist in the gift table");
        }
    }

    private void SetPvpItemImage()
    {
        // objectId is parsed as an integer and cast to PVPItemBase.ItemType; the enum member's
        // name is appended to ItemIcon_ to pick the sprite, so objectId must hold an integer
        // string.
        string itemName = ((PVPItemBase.ItemType)(int.Parse(CacheManager.giftDm[Id].objectId))).ToString();
        _giftImage.SetSprite(_giftImage.GetSpriteIdByName("ItemIcon_" + itemName));
    }

    private void claimButtonCallback(tk2dButton source)
    {
    }
}
