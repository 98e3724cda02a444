/*
 * Shop popup with two views: a main view holding the gacha buy button, and an item list of enabled
 * PVP items reached by sliding the shop components 500 units left. _isInMain and _isInTransition
 * route the back button and block it while a slide runs. A gacha purchase goes through IAPManager
 * and, on success, plays the resource and gacha result popups before this popup closes. The item
 * list is rebuilt whenever SessionManager raises DataModelUpdate, and while the tutorial is
 * unfinished a black layer and an arrow single out the gacha button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopPopUpController : PopupController
{
    /// <summary>
    /// Each slide between the two views lasts 0.3 seconds. The shop components rest at x 0 in the
    /// main view and at x -500 in the list view.
    /// </summary>
    private const float COMPONENT_TRANSITION_TIME = 0.3f;
    private const int COMPONENT_CENTER_POSITION = 0;
    private const int COMPONENT_LEFT_POSITION = 500;
    private const int COMPONENT_RIGTH_POSITION = -500;
    
    private const int LIST_CAMERA_CENTER_POSITION = 0;
    private const int LIST_CAMERA_LEFT_POSITION = 500;
    private const int LIST_CAMERA_RIGTH_POSITION = -500;

    [SerializeField]
    private UnityEngine.Camera _camera;

    [SerializeField]
    private UnityEngine.Camera _shopComponentCamera;

    [SerializeField]
    private UIButton _buyGachaButton;

    [SerializeField]
    private UIButton _backButton;

    [SerializeField]
    private GameObject _listGameObject;

    [SerializeField]
    private GameObject _shopComponents;

    [SerializeField]
    private tk2dTextMesh _gachaButtonText;

    [SerializeField]
    private ScrollableList _itemScrollableList;

    [SerializeField]
    private GameObject _gachaButtonObj;

    [SerializeField]
    private BlackLayer _blackLayer;

    [SerializeField]
    private GameObject _tutorialArrow;

    /// <summary>
    /// Guards OnDestroy so the list object is destroyed only once.
    /// </summary>
    bool _isDestroyed;
    
    /// <summary>
    /// Filled by ConfigureList with the enabled PVP shop entries; row i of the scrollable list
    /// shows entry i.
    /// </summary>
    List<ShopDataModel> _itemList;

    Model _localModel;

    /// <summary>
    /// True while the main view shows; OnBackButton uses it to pick between dismissing the popup
    /// and sliding back.
    /// </summary>
    bool _isInMain = true;
    /// <summary>
    /// Set while a slide tween runs; back presses are ignored until it clears.
    /// </summary>
    bool _isInTransition;

    /// <summary>
    /// Price of gacha entry "1", read in ConfigureList and charged in Food.
    /// </summary>
    int _gachaCost;

    /// <summary>
    /// Tutorial overlay and arrow, kept so DisableBlackLayerCoroutine can hide them and
    /// ConfigureList does not build a second overlay.
    /// </summary>
    BlackLayer _blayerInstance;
    GameObject _arrowInstance;

    /// <summary>
    /// Localised strings, filled once by OnLocalize.
    /// </summary>
    private Dictionary<string, string> _textStrings;

    /// <summary>
    /// Turns off list colliders and hides the back button before the base class sets up, so nothing
    /// in the list view takes input while the main view shows.
    /// </summary>
    protected override void Awake()
    {
        _itemScrollableList.EnableColliders(false);
        _backButton.gameObject.SetActive(false);
        base.Awake();
    }

    /// <summary>
    /// The back button is made active but left at alpha 0, so it stays invisible until the list
    /// view opens. _textStrings must exist before OnLocalize adds to it. The ReloadList
    /// subscription is removed again in OnDestroy.
    /// </summary>
    protected override IEnumerator Start()
    {
        _localModel = model as Model;
        _backButton.gameObject.SetActive(true);
        _backButton.Alpha = 0;
        _itemScrollableList.enabled = false;
        ConfigureList();
        SessionManager.DataModelUpdate += ReloadList;
        _textStrings =  new Dictionary<string, string>();
        OnLocalize();
        yield return StartCoroutine(base.Start());
    }

    public override void OnBackButton()
    {
        if(_isInTransition)
            return;
        if(_isInMain)
            OnDismissButton();
        else
            BackButton();
    }

    /// <summary>
    /// Dictionary.Add throws on a key that is already present, so this may run only once for each
    /// instance, as it does from Start.
    /// </summary>
    void OnLocalize()
    {
        _textStrings.Add("ui_title_notification", Singleton<LocalizationManager>.instance.Get("ui_title_notification"));
        _textStrings.Add("ui_body_not_enough_food", Singleton<LocalizationManager>.instance.Get("ui_body_not_enough_resources", "food"));
    }

    /// <summary>
    /// Calls the caller's dismiss callback, if one was given, before closing.
    /// </summary>
    private void OnDismissButton()
    {
        if(_localModel.dismissCB != null)
            _localModel.dismissCB();

        OnCloseButton();
    }

    /// <summary>
    /// _isInMain is cleared before the slide starts, so a back press made once the slide ends
    /// returns to the main view.
    /// </summary>
    private void ItemButton()
    {
        _isInMain = false;
        StartCoroutine(ItemButtonCoroutine());
    }

    /// <summary>
    /// The coroutine does not wait for the tween: it starts the slide and yields once. The list is
    /// made usable only in OnComplete, and it is filled there because SetListLenght does nothing
    /// while the list is disabled.
    /// </summary>
    private IEnumerator ItemButtonCoroutine()
    {
        _isInTransition = true;
        Holoville.HOTween.SequenceParms seqParams = new Holoville.HOTween.SequenceParms()
            .OnComplete(()=>{
            _backButton.Alpha = 1;
            _itemScrollableList.enabled = true;
            _itemScrollableList.EnableColliders(true);
            SetListLenght();
            _isInTransition = false;
        }
        );
        Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence(seqParams);
        Vector3 componentFinalPosition = new Vector3(COMPONENT_RIGTH_POSITION, _shopComponents.transform.localPosition.y, _shopComponents.transform.localPosition.z);
        seq.Insert(0, Holoville.HOTween.HOTween.To(_shopComponents.transform, COMPONENT_TRANSITION_TIME, new Holoville.HOTween.TweenParms().Prop("localPosition", componentFinalPosition)
            .Ease(Holoville.HOTween.EaseType.Linear)));
        seq.Play();

        yield return 1;
    }

    /// <summary>
    /// The list is disabled and emptied with ReloadData(0) before the slide back, so a
    /// DataModelUpdate during or after the slide does not fill rows in the main view.
    /// </summary>
    private void BackButton()
    {
        _isInMain = true;
        _itemScrollableList.enabled = false;
        _itemScrollableList.ReloadData(0);
        StartCoroutine(BackButtonCoroutine());
    }

    /// <summary>
    /// Unlike the forward slide, the back button fades to 0 and the list colliders go off right
    /// away, not when the tween ends; only _isInTransition waits for OnComplete.
    /// </summary>
    private IEnumerator BackButtonCoroutine()
    {
        _isInTransition = true;
        Holoville.HOTween.SequenceParms seqParams = new Holoville.HOTween.SequenceParms()
            .OnComplete(()=>{
            _isInTransition = false;
        }
        );
        Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence(seqParams);
        Vector3 componentFinalPosition = new Vector3(COMPONENT_CENTER_POSITION, _shopComponents.transform.localPosition.y, _shopComponents.transform.localPosition.z);
        seq.Insert(0, Holoville.HOTween.HOTween.To(_shopComponents.transform, COMPONENT_TRANSITION_TIME, new Holoville.HOTween.TweenParms().Prop("localPosition", componentFinalPosition)
            .Ease(Holoville.HOTween.EaseType.Linear)));
        seq.Play();

        _backButton.Alpha = 0;
        _itemScrollableList.EnableColliders(false);
        yield return 1;
    }
    /// <summary>
    /// During the tutorial a press only marks the tutorial step as finished, and no purchase is
    /// made. Otherwise Food is spent at _gachaCost. The first callback defers a Food currency popup
    /// until this popup has closed, with OpenShopPopUpScene given as both of its callbacks. The
    /// second callback goes on only for Result.Success; every other result is ignored here.
    /// </summary>
    private void BuyGashaButton()
    {
        if (!TutorialState.IsDone)
        {
            TutorialState.FinishStep = true;
            return;
        }

        IAPManager.PurchaseItem(_gachaCost,
                                "gacha",
                                1,
                                PurchaseCurrency.Food,
                                () =>
        {
            OnUICloseReady = delegate{
                PopupDataModel.ShowCurrencyPopup(ShopDataModel.ConvertFromCurrencyType(PurchaseCurrency.Food), OpenShopPopUpScene, OpenShopPopUpScene);
            };
            OnCloseButton();
        },
        (IAPManager.Result error, string characterID, string instanceID) =>
        {
            if (error == IAPManager.Result.Success)
            {
                StartCoroutine(SuccessBuyGachaCoroutine(characterID, instanceID));
            }
        });
    }

    /// <summary>
    /// The resource-use animation plays only when a BasicMenuController exists and the tutorial is
    /// done. It starts at the screen point of the gacha button's icon. Then either the result popup
    /// opens directly, or the gacha animation opens and shows the result popup when it completes.
    /// OpenShopPopUpScene is handed to the result popup in both cases, and this popup closes last.
    /// </summary>
    private IEnumerator SuccessBuyGachaCoroutine(string characterID, string instanceID)
    {
        if (BasicMenuController.Instantiated && TutorialState.IsDone)
        {
            yield return StartCoroutine(BasicMenuController.instance.UseResource(_shopComponentCamera.WorldToScreenPoint(_buyGachaButton.IconButton(1).gameObject.transform.position), ShopDataModel.ShopItemType.Food, _gachaCost, true));
        }        
        if (AppConfig.disableGachaAnimation)
        {
            PopupManager.ShowPopup(PopupDataModel.GachaResult(true, characterID, instanceID, GachaResultPopUpController.SetByScene.Shop, null,OpenShopPopUpScene), SceneTransitionManager.Scene.GachaResultPopUpScene, true, true);
        }
        else
        {
            PopupManager.ShowPopup(PopupDataModel.GachaAnimation(characterID, delegate {}, () => PopupManager.ShowPopup(PopupDataModel.GachaResult(true, characterID, instanceID, GachaResultPopUpController.SetByScene.Shop,null, OpenShopPopUpScene), SceneTransitionManager.Scene.GachaResultPopUpScene, true, true)), SceneTransitionManager.Scene.GachaAnimationScene, false, false);
        }

        OnCloseButton();
    }
    
    /// <summary>
    /// Closes the popup and opens the collection scene, unless that scene is already the current
    /// one.
    /// </summary>
    private void ListButton()
    {
        OnCloseButton();
        if(SceneTransitionManager.CurrentScene != SceneTransitionManager.Scene.CollectionScene)
            SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.CollectionScene);
    }

    /// <summary>
    /// Reopens a fresh shop popup with the same dismiss callback, so the caller's callback is kept
    /// across a close and reopen.
    /// </summary>
    private void OpenShopPopUpScene()
    {
        PopupManager.ShowPopup(PopupDataModel.Shop(_localModel.dismissCB), SceneTransitionManager.Scene.ShopPopUpScene, true, true);
    }

    /// <summary>
    /// Does nothing before the list exists or while it is disabled, which holds in the main view;
    /// otherwise makes the list show one row for each entry in _itemList.
    /// </summary>
    private void SetListLenght()
    {
        if(_itemScrollableList == null)
            return;

        if(!_itemScrollableList.enabled)
            return;
        _itemScrollableList.ReloadData(_itemList.Count);
    }

    /// <summary>
    /// Rebuilds the entry list from scratch, keeping only items of type Pvp whose PVP item data is
    /// enabled. Gacha entry "1" sets the cost, and the price text turns grey when the cost is more
    /// than the player's food count. The null check on _blayerInstance works because
    /// InstantiateBlackscreenCoroutine sets it before its first yield, so a later ReloadList does
    /// not build a second overlay.
    /// </summary>
    void ConfigureList()
    {
        _itemList = new List<ShopDataModel>();
        foreach (ShopDataModel menuItem in CacheManager.shopDM.Values)
        {
            if(menuItem.itemType == ShopDataModel.ShopItemType.Pvp)
                if(CacheManager.pvpItemDM[menuItem.itemId].isEnabled)
                    _itemList.Add(menuItem);
        }

        _itemScrollableList.SetconfigureInstance(ConfigureItemInstance);

        
        _gachaCost = CacheManager.gachaDM["1"].price1;
        _gachaButtonText.text = _gachaCost.ToString();
        if(_gachaCost > Singleton<UserProfileManager>.instance.UserProfile.foodCount)
        {
            _gachaButtonText.color = Color.grey;
        }
        _gachaButtonText.Commit();
        if(!TutorialState.IsDone && _blayerInstance == null)
        {
            EnableBlackLayer();
        }
    }

    private void ReloadList()
    {
        ConfigureList();
        SetListLenght();
    }

    /// <summary>
    /// Fills row i from _itemList[i]. The shop id string is converted to an int, and the item id is
    /// parsed as an int and cast to PVPItemBase.ItemType, so itemId "3" gives the name of the enum
    /// member with value 3, or "3" if no member has that value. Row purchases report through
    /// BuyAndClose, and row resource changes report through UpdateListItemsResources.
    /// </summary>
    private void ConfigureItemInstance(UnityEngine.Transform row, int i)
    {
        ShopPvpItemBehaviour itemBehaviour = row.GetComponent<ShopPvpItemBehaviour>();
        itemBehaviour.viewCamera = _itemScrollableList.camera;
        itemBehaviour.ItemId = _itemList[i].itemId;
        itemBehaviour.ItemName = _itemList[i].name;
        itemBehaviour.ItemDescription = _itemList[i].description;
        itemBehaviour.ShopID = System.Convert.ToInt32(_itemList[i].id);
        itemBehaviour.CurrencyType = _itemList[i].paymentType;
        itemBehaviour.Price = _itemList[i].price;
        itemBehaviour.ItemType = ((PVPItemBase.ItemType)int.Parse(_itemList[i].itemId)).ToString();
        itemBehaviour.ShopItemType = _itemList[i].itemType;
        itemBehaviour.Init(BuyAndClose, UpdateListItemsResources);
    }

    /// <summary>
    /// Defers the currency popup for the given currency until this popup has finished closing; the
    /// popup reopens the shop through either of its callbacks.
    /// </summary>
    private void BuyAndClose(PurchaseCurrency currencyType)
    {
        OnUICloseReady = delegate{
            PopupDataModel.ShowCurrencyPopup(ShopDataModel.ConvertFromCurrencyType(currencyType), OpenShopPopUpScene, OpenShopPopUpScene);        
        };
        OnCloseButton();
    }
    /// <summary>
    /// Refreshes the currency amount and colour on every row instance the list currently holds.
    /// </summary>
    private void UpdateListItemsResources()
    {
        foreach(Transform t in _itemScrollableList.GetRowInstances())
        {
            ShopPvpItemBehaviour item = t.GetComponent<ShopPvpItemBehaviour>();
            item.SetCurrentCurrency();
            item.SetCurrencyColor();
        }
    }
    /// <summary>
    /// Public way into the same success flow as a paid gacha, for use from the tutorial.
    /// </summary>
    public void StartTutorialGacha(string characterID, string instanceID)
    {
        StartCoroutine(SuccessBuyGachaCoroutine( characterID,  instanceID));
    }

    public void EnableBlackLayer()
    {
        StartCoroutine(InstantiateBlackscreenCoroutine());
    }

    public void DisableBlackLayer()
    {        
        StartCoroutine(DisableBlackLayerCoroutine());
    }

    /// <summary>
    /// Moves the whole popup and the overlay onto layer 16, the same value as Layers.UIPopUp. The
    /// overlay sits 20 units lower in z than the popup, and a BoxCollider is added centred on it.
    /// After the overlay has shown, the gacha button is moved to local z -50 and gets an arrow
    /// child rotated 100 degrees, placed 200 units below the button's local y. The tutorial step is
    /// marked finished last.
    /// </summary>
    public IEnumerator InstantiateBlackscreenCoroutine()
    {
        gameObject.SetLayerRecursively(16);

        _blayerInstance = Instantiate(_blackLayer) as BlackLayer;
        _blayerInstance.transform.parent = gameObject.transform;
        _blayerInstance.gameObject.layer = 16;
        _blayerInstance.transform.position = new Vector3(0, 0, gameObject.transform.position.z - 20);
        BoxCollider _bc = (BoxCollider)_blayerInstance.gameObject.AddComponent(typeof(BoxCollider));
        _bc.center = Vector3.zero;

        yield return StartCoroutine(_blayerInstance.ShowLayerCoroutine());
        
        Vector3 pos = _gachaButtonObj.transform.localPosition;
        _gachaButtonObj.transform.localPosition = new Vector3(pos.x, pos.y, -50);
        _arrowInstance = Instantiate(_tutorialArrow) as GameObject;
        _arrowInstance.gameObject.layer = 16;
        _arrowInstance.transform.parent = _gachaButtonObj.transform;
        _arrowInstance.transform.Rotate(0f, 0f, 100);
        _arrowInstance.transform.localPosition = new Vector3(pos.x, pos.y - 200, pos.z);
        TutorialState.FinishStep = true;
    }

    /// <summary>
    /// The gacha button's world z is set back to 0 and the arrow destroyed. The overlay is hidden,
    /// and its collider is then disabled, so the overlay stops taking hits.
    /// </summary>
    public IEnumerator DisableBlackLayerCoroutine()
    {
        Vector3 pos = _gachaButtonObj.transform.position;
        _gachaButtonObj.transform.position = new Vector3(pos.x, pos.y, 0);
        if (_arrowInstance != null)
        {
            Destroy(_arrowInstance);
        }
        if (_blayerInstance != null)
        {
            yield return StartCoroutine(_blayerInstance.HideLayerCoroutine());
            _blayerInstance.gameObject.collider.enabled = false;
        }
    }

    /// <summary>
    /// Unsubscribes from the static DataModelUpdate event first, so the event no longer calls
    /// ReloadList on this destroyed popup.
    /// </summary>
    protected  override void OnDestroy()
    {
        SessionManager.DataModelUpdate -= ReloadList;
        base.OnDestroy();
        if(!_isDestroyed)
        {
            if(_listGameObject != null)
            {
                Destroy(_listGameObject);
            }
            _isDestroyed = true;
        }
    
    }

    /// <summary>
    /// Popup data for the shop; dismissCB runs when the player dismisses from the main view.
    /// </summary>
    public class Model : PopupDataModel
    {
        public System.Action dismissCB;
    }
}
