/*
 * Shows one character slot. Using the character's rarity and whether the user owns it, it places
 * and scales the image, shows or hides the closed box and its background, and sets the rarity
 * icon. It then loads the character image and shows a loading indicator until the asset is ready.
 * Rarity is 1-based in the data model and becomes an index from 0 to 3 into four parallel tables.
 * ResetElements stops any load and hides the box, loader, shadow and recycle animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaritySlotBehaviour : MonoBehaviour
{
    [SerializeField] private Creature2DProxy _boxCreature;
    [SerializeField] private SpriteProxy _boxCreatureSprite;
    [SerializeField] private tk2dSprite _box;
    [SerializeField] private GameObject _boxBg;
    [SerializeField] private tk2dSprite _rarityIcon;
    [SerializeField] private GameObject _creatureBoxLoading;
    [SerializeField] private GameObject _shadow;
    [SerializeField] private MixedAnimationPlayer _recycleAnimation;

    private UIButton _mainButton;
    private UIDragCamera _mainCamera;

    private Dictionary<string, CharacterDataModel> _characterHistory;

    /// <summary>
    /// These tables are indexed by rarity - 1 and hold four entries each, so rarity must be 1 to 4.
    /// Owned characters use the "Normal" tables and unowned ones use the box tables.
    /// </summary>
    private Vector3[] _characterBoxPositions = new Vector3[] {
        new Vector3(0f, 73f, 0.9f),
        new Vector3(0f, 84f, 0.9f),
        new Vector3(0f, 90f, 0.9f),
        new Vector3(0f, 103f, 0.9f)
    };

    private Vector3[] _characterBoxScales = new Vector3[] {
        new Vector3(90f, 90f, 1f),
        new Vector3(110f, 110f, 1f),
        new Vector3(125f, 125f, 1f),
        new Vector3(150f, 150f, 1f)
    };
    
    private Vector3[] _characterNormalPositions = new Vector3[] {
        new Vector3(0f, 74f, 0.9f),
        new Vector3(0f, 84f, 0.9f),
        new Vector3(0f,  93f, 0.9f),
        new Vector3(0f, 106f, 0.9f)
    };

    /// <summary>
    /// Box scales times 1.2, so owned characters look larger; for example, 90 becomes 108.
    /// </summary>
    private Vector3[] _characterNormalScales = new Vector3[] {
        new Vector3(90f, 90f, 1f)  * 1.2f,
        new Vector3(110f, 110f, 1f)  * 1.2f,
        new Vector3(125f, 125f, 1f)  * 1.2f,
        new Vector3(150f, 150f, 1f)  * 1.2f
    };

    private Vector3[] _boxBgPositions = new Vector3[] {
        new Vector3(0f, 80f, 1f),
        new Vector3(0f, 90f, 1f),
        new Vector3(0f, 100f, 1f),
        new Vector3(0f, 110f, 1f)
    };

    private Vector3[] _boxBgScales = new Vector3[] {
        new Vector3(8f, 7.2f, 1f),
        new Vector3(8f, 7.2f, 1f),
        new Vector3(9f, 9f, 1f),
        new Vector3(10f, 10f, 1f)
    };

    private string[] _boxAssetNames = new string[] {
        "RarityBox_Common",
        "RarityBox_Uncommon",
        "RarityBox_Rare",
        "RarityBox_SuperRare"
    };

    private string[] _iconNames = new string[] {
        "RarityIcon_CommonSmall",
        "RarityIcon_UncommonSmall",
        "RarityIcon_RareSmall",
        "RarityIcon_SuperRareSmall"
    };

    /// <summary>
    /// Creature and BoxCreature return the same field.
    /// </summary>
    public Creature2DProxy Creature
    {
        get{return _boxCreature;}
    }

    public Creature2DProxy BoxCreature
    {
        get{return _boxCreature;}
    }

    public UIButton MainButton
    {
        get{return _mainButton;}
    }

    public UIDragCamera MainCamera
    {
        get{return _mainCamera;}
    }

    void Awake()
    {
        // Ownership is checked against this dictionary when a creature is set.
        this._characterHistory = UserProfileManager.instance.UserProfile.characterHistory;

        ResetElements();

        // Read by CollectionItemBehaviour.SetCamera to wire this slot's button and drag input.
        this._mainButton = this.GetComponent<UIButton>();
        this._mainCamera = this.GetComponent<UIDragCamera>();
    }

    public IEnumerator InitCreature(CharacterDataModel characterDm)
    {
        bool isInHistory = _characterHistory.ContainsKey(characterDm.id);

        // The box covers only characters the user does not own.
        _box.gameObject.SetChildrenActiveRecursively(!isInHistory);

        // For example, rarity 3 gives index 2, which selects RarityBox_Rare and
        // RarityIcon_RareSmall.
        int rarity = (int)characterDm.rarity - 1;

        if (isInHistory)
        {
            // Owned characters leave the box background and sprite as they are, because the box is
            // hidden.
            _boxCreatureSprite.transform.localPosition  = _characterNormalPositions[rarity];
            _boxCreatureSprite.transform.localScale     = _characterNormalScales[rarity];
        }
        else
        {
            _boxCreatureSprite.transform.localPosition  = _characterBoxPositions[rarity];
            _boxCreatureSprite.transform.localScale     = _characterBoxScales[rarity];
            _boxBg.transform.localPosition              = _boxBgPositions[rarity];
            _boxBg.transform.localScale                 = _boxBgScales[rarity];
            _box.spriteId = _box.Collection.GetSpriteIdByName(_boxAssetNames[rarity]);
        }

        _rarityIcon.spriteId = _rarityIcon.Collection.GetSpriteIdByName(_iconNames[rarity]);

        // The shadow is optional on a slot, so it is checked before use.
        if (_shadow != null)
        {
            _shadow.gameObject.SetChildrenActiveRecursively(isInHistory);
        }

        yield return StartCoroutine(SetAsset(characterDm));
    }

    private IEnumerator SetAsset(CharacterDataModel characterDm)
    {
        _creatureBoxLoading.SetChildrenActiveRecursively(true);
        _boxCreatureSprite.gameObject.SetChildrenActiveRecursively(true);

        // Starts the load, then waits one frame at a time until AssetReady before hiding the
        // loading indicator.
        _boxCreatureSprite.ChangeAsset(characterDm.ImageAssetId, characterDm.bundleId, true);

        while (!this._boxCreatureSprite.AssetReady)
        {
            yield return 0;
        }

        _creatureBoxLoading.SetChildrenActiveRecursively(false);
    }

    public void ResetElements()
    {
        // Stops loads this slot started, so an earlier character's image does not finish into a
        // reused slot.
        StopAllCoroutines();
        _box.gameObject.SetChildrenActiveRecursively(false);
        _creatureBoxLoading.SetChildrenActiveRecursively(false);

        if (_shadow != null)
        {
            _shadow.gameObject.SetChildrenActiveRecursively(false);
        }

        if (_recycleAnimation != null)
        {
            _recycleAnimation.gameObject.SetChildrenActiveRecursively(false);
        }
    }

    public IEnumerator RecycleAnimation (string foodAmount)
    {
        yield break;
    }
}
