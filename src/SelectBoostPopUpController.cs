/*
 * Runs the boost-selection popup shown before a versus match. On start it disables touch, copies
 * the cached boost items into a scrollable list, and lays out the screen for either a normal or a
 * head-to-head match. The main button adds up the price of the boosts already chosen in
 * MatchManager, checks stamina and food, buys the boosts, starts the match on the server, then
 * closes the popup and runs the model's go callback. Failure branches close the popup and store a
 * shop or currency popup in OnUICloseReady. The callbacks of that popup reopen the level flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectBoostPopupController : PopupController
{

	/// <summary>
	/// Carried in the popup's model. goCallback runs once a match has started and dismissCallback
	/// when the player backs out. Either may be null.
	/// </summary>
	public class Model : PopupDataModel
	{
		public Action goCallback;
		public Action dismissCallback;
	}

	[SerializeField]	private Camera				_camera;
	[SerializeField]	private ScrollableList 		_boostList;
	[SerializeField]	private Camera				_listCamera;
	[SerializeField]	private GameObject			_listGameObject;
	[SerializeField]	private tk2dTextMesh 		_textLevel;
	[SerializeField]	private tk2dTextMesh 		_textPoints;
	[SerializeField]	private List<UICharacterAvatar>	_characterAvatars;
	[SerializeField]	private UIBar				_nameTagPoints;
	[SerializeField]	private UIButton 			_findOpponentButton;
	[SerializeField]	private GameObject			_levelProgressionElementsObj;
	[SerializeField]	private tk2dTextMesh 		_buttonText;
	[SerializeField]	private tk2dTextMesh 		_titleText;
	[SerializeField]	private GameObject 			_coffeInButton;
	[SerializeField]	private BlackLayer			_blackLayer;
	[SerializeField]	private BoxCollider			_blackLayerCollider;
	[SerializeField]	private GameObject 			_tutorialArrow;
	[SerializeField]	private GameObject 			_closeButtonObj;
	
	/// <summary>
	/// Lets OnDestroy clean up only once, and stops WaitForPossibleRejection from acting after
	/// teardown.
	/// </summary>
	private bool									_isDestroyed = false;
	private Model 									_localModel;
	/// <summary>
	/// Filled once in Start from the cached boost table. Its order decides which item each row
	/// index in ConfigureBoostInstance reads.
	/// </summary>
	private List<BoostItemDataModel> 				_itemBoostList;
	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so OnLocalize can fill this only once per
	/// instance.
	/// </summary>
	private Dictionary<string, string> 				_textStrings;

	protected override IEnumerator Start()
	{
		// Touch stays off until OnDestroy turns it back on.
		Singleton<TouchKitManager>.instance.TouchEnabled = false;
		
		// A new match is started here only after the tutorial is done. During the tutorial the
		// black layer's collider keeps its scene setting.
		if(TutorialState.IsDone)
		{
			_blackLayerCollider.enabled = false;
			Singleton<MatchManager>.instance.StartNewMatch();
		}
		
		// Cast with as, so a model of any other type leaves _localModel null.
		_localModel = model as Model;
		
		_itemBoostList = new List<BoostItemDataModel>();
		foreach(BoostItemDataModel bidm in CacheManager.boostItemDM.Values)
		{
			_itemBoostList.Add(bidm);
		}

		// The strings must be loaded before Configure, because ConfigureH2HMatch reads ui_ready
		// and ui_head_to_head from this table.
		_textStrings = new Dictionary<string, string>();
		OnLocalize();
		Configure();

		// In the tutorial the button press is rerouted and the close button is hidden, so the
		// player can only go forward.
		if(!TutorialState.IsDone)
		{
			TutorialEnableFindButton();
			_closeButtonObj.SetChildrenActiveRecursively(false);
		}

		// The base start runs last, after the content has been laid out.
		yield return StartCoroutine(base.Start());
	}

	public override void OnBackButton()
	{
		OnDismissButton();
	}

	private void OnLocalize()
	{
		_textStrings.Add("ui_body_notification", Singleton<LocalizationManager>.instance.Get("ui_body_notification"));
		_textStrings.Add("ui_title_notification", Singleton<LocalizationManager>.instance.Get("ui_title_notification"));
		_textStrings.Add("ui_body_no_stamina", Singleton<LocalizationManager>.instance.Get("ui_body_no_stamina"));
		_textStrings.Add("ui_ready", Singleton<LocalizationManager>.instance.Get("ui_ready"));
		_textStrings.Add("ui_head_to_head", Singleton<LocalizationManager>.instance.Get("ui_head_to_head"));
		_textStrings.Add("ui_waiting_opponent", Singleton<LocalizationManager>.instance.Get("ui_waiting_opponent"));
	}
	
	/// <summary>
	/// Returns at once if there is no boost list, which also skips the match-type and avatar setup.
	/// The list calls ConfigureBoostInstance for each row index.
	/// </summary>
	private void Configure()
	{
		if(_boostList == null) return;
		_boostList.SetconfigureInstance(ConfigureBoostInstance);
		_boostList.ReloadData(_itemBoostList.Count);

		// Only HeadToHead and Normal are handled. Any other type keeps the scene's default layout.
		switch(Singleton<MatchManager>.instance.MatchVersusType)
		{
		case MatchManager.PVPMatchType.HeadToHead:
			ConfigureH2HMatch();
			break;
		
		case MatchManager.PVPMatchType.Normal:
			ConfigureNormalMatch();
			break;
		}

		// Avatars are filled in the team dictionary's enumeration order and stop when the slots
		// run out. For example, four team members and three slots show the first three members.
		int i = 0;
		foreach(KeyValuePair<string, UserCharacter> user in Singleton<UserProfileManager>.instance.UserProfile.characterTeam)
		{
			_characterAvatars[i].Scale = .8f;
			_characterAvatars[i].LoadAvatar(user.Value);

			i++;
			if(i >= _characterAvatars.Count) break;
		}
	}

	/// <summary>
	/// Looks up the history of the selected level within the selected map, and either indexer
	/// throws if its key is missing. With a score of 120 and 300 points to complete, the bar total
	/// is 300, its value is 120 and the label reads 120/300.
	/// </summary>
	private void ConfigureNormalMatch()
	{
		GameLevelHistory glh = Singleton<UserProfileManager>.instance.UserProfile.mapHistory[Singleton<MatchManager>.instance.SelectedMapID].gameLevelHistory[Singleton<MatchManager>.instance.SelectedLevelID];
		
		_nameTagPoints.TotalBarValue = glh.gameLevelDM.pointToComplete;
		_nameTagPoints.SetValue(glh.score);
		_textPoints.text = glh.score + "/" + glh.gameLevelDM.pointToComplete;
		_textPoints.Commit();
	}

	/// <summary>
	/// Hides level progress and swaps in the ready and head-to-head texts. It also moves the button
	/// text 15 units down and hides the coffee icon. Button presses are routed to OnLetsH2HButton
	/// by method name, then a watch for an opponent rejection begins.
	/// </summary>
	private void ConfigureH2HMatch()
	{
		_levelProgressionElementsObj.SetChildrenActiveRecursively(false);

		_buttonText.text = _textStrings["ui_ready"];
		_buttonText.Commit();
		_buttonText.gameObject.transform.position = new Vector3(_buttonText.gameObject.transform.position.x, _buttonText.gameObject.transform.position.y - 15, _buttonText.gameObject.transform.position.z);

		_titleText.text = _textStrings["ui_head_to_head"];
		_titleText.Commit();
		
		_coffeInButton.SetActive(false);
		
		_findOpponentButton.messageName = "OnLetsH2HButton";
		StartCoroutine(WaitForPossibleRejection());
	}

	/// <summary>
	/// Polls MatchManager once per frame. It ends only when the request is rejected or when Unity
	/// stops the coroutine along with this object.
	/// </summary>
	private IEnumerator WaitForPossibleRejection()
	{
		while(Singleton<MatchManager>.instance.h2hState != MatchManager.H2HState.RequestRejected)
		{
			yield return 0;
		}

		// Ignores the rejection if the popup is already torn down or its fade animation is
		// running.
		if(!_isDestroyed && !isFadeAnimationRunning)
		{
			OnOpponentReject();
		}
	}

	/// <summary>
	/// Stops boost rows from taking taps before the rejection notice appears.
	/// </summary>
	private void OnOpponentReject()
	{
		_boostList.EnableColliders(false);
		InvalidHeadToHead();
	}

	/// <summary>
	/// When the rejection notice is acknowledged, an action is stored in OnUICloseReady that opens
	/// the challenge-opponent popup.
	/// </summary>
	private void InvalidHeadToHead()
	{
		Singleton<H2HManager>.instance.ShowH2HRejectedPopUpNotification(
			delegate() { OnUICloseReady = delegate() { Singleton<H2HManager>.instance.ShowH2HToChallengeOpponent(null, null); }; }, 
			null
		);
	}

	/// <summary>
	/// Makes the boost rows untappable and sends the button press to TutorialLetsButton by name. It
	/// also marks the tutorial step finished.
	/// </summary>
	private void TutorialEnableFindButton()
	{
		_boostList.EnableColliders(false);
		_findOpponentButton.messageName = "TutorialLetsButton";
		TutorialState.FinishStep = true;
	}

	/// <summary>
	/// Shows the arrow and disables the button of each row instance. It then lifts the find button
	/// and the arrow above the black layer before fading the layer in.
	/// </summary>
	public void TutorialFirstStep()
	{
		_tutorialArrow.SetActive(true);
		
		foreach(Transform t in _boostList.GetRowInstances())
		{
			UIButton uiButton = t.GetComponent<UIButton>();
			uiButton.Enabled(false);
		}
		
		List<GameObject> tutorialObjectsOverLayer = new List<GameObject>();
		
		tutorialObjectsOverLayer.Add(_findOpponentButton.gameObject);
		tutorialObjectsOverLayer.Add(_tutorialArrow);
		_blackLayer.AddObjectsOverLayer(tutorialObjectsOverLayer);
		StartCoroutine(_blackLayer.ShowLayerCoroutine());
	}

	public void TutorialDisableBlackLayer()
	{
		_blackLayer.collider.enabled = false;
	}
	
	/// <summary>
	/// Goes through the dismiss path, so dismissCallback runs, and then marks the tutorial step
	/// finished.
	/// </summary>
	private void TutorialLetsButton()
	{
		OnDismissButton();
		TutorialState.FinishStep = true;
	}

	/// <summary>
	/// Fills one row from _itemBoostList[i]. The boost id string is parsed as an int to give the
	/// boost type, so a non-numeric id makes int.Parse throw.
	/// </summary>
	private void ConfigureBoostInstance(Transform row, int i)
	{
		BoostItemBehaviour fibb = row.GetComponent<BoostItemBehaviour>();
		
		fibb.viewCamera 				= _listCamera;
		fibb.ItemId 					= _itemBoostList[i].id;
		fibb.ItemName 					= _itemBoostList[i].name;
		fibb.ItemDescription 			= _itemBoostList[i].description;
		fibb.ItemType					= (Boost.BoostType) int.Parse(_itemBoostList[i].id);
		
		// During the tutorial every row shows as unaffordable and unselected. After it, a row is
		// preselected only if MatchManager already has it selected and its price is affordable.
		bool enoughCurrency = (TutorialState.IsDone && IAPManager.HaveEnoughCurrency(_itemBoostList[i].price, PurchaseCurrency.Food));
		bool isSelected = (TutorialState.IsDone && enoughCurrency ? Singleton<MatchManager>.instance.IsBoostSelected(_itemBoostList[i].id) : false);

		fibb.Init(_itemBoostList[i].price, enoughCurrency, isSelected);
	}

	/// <summary>
	/// The optional dismiss callback runs before the popup closes.
	/// </summary>
	private void OnDismissButton()
	{
		if(_localModel.dismissCallback != null)
		{
			_localModel.dismissCallback();
		}
		OnCloseButton();
	}

	/// <summary>
	/// Adds up the prices of the boosts selected in MatchManager; boosts at 5 and 10 food total 15.
	/// The checks run in order: no stamina, then not enough food, then a purchase if any boost is
	/// selected, otherwise the match starts directly.
	/// </summary>
	private void LetsButton()
	{
		List<string> ids = Singleton<MatchManager>.instance.GetIdsOfCurrentBoostItems();
		
		int price = 0;
		foreach(string id in ids)
		{
			// The indexer throws if a selected id is missing from the cached boost table.
			price += CacheManager.boostItemDM[id].price;
		}

		// Stamina is checked first, so a player short of both stamina and food sees only the
		// stamina notice.
		if(Singleton<UserProfileManager>.instance.UserProfile.localStaminaCount == 0)
		{
			PopupManager.ShowPopup(PopupDataModel.CancelOk(Singleton<LocalizationManager>.instance.Get("ui_title_notification"), Singleton<LocalizationManager>.instance.Get("ui_body_no_stamina"),
			                                               delegate() {
				// The coffee shop popup is stored in OnUICloseReady and this popup is closed right
				// after. Both shop callbacks reopen the level on the map.
				OnUICloseReady = delegate() {
					PopupManager.ShowPopup(
						PopupDataModel.CoffeShop(delegate ()
						                         {
							ReOpenInNormalPvpFlow();
						},delegate ()
						                         {
							ReOpenInNormalPvpFlow();
						}), 
						SceneTransitionManager.Scene.CoffeShopPopUpScene, true, true);
				};
				OnCloseButton();
			}, null));
		}
		else if(!IAPManager.HaveEnoughCurrency(price, PurchaseCurrency.Food))
		{
			PopupManager.ShowPopup(PopupDataModel.CancelOk(_textStrings["ui_title_notification"], _textStrings["ui_body_notification"], 
			                                               delegate() { 
				OnUICloseReady = delegate() { PopupDataModel.ShowCurrencyPopup(ShopDataModel.ShopItemType.Food, delegate() { ReOpenInNormalPvpFlow(); }, delegate() { ReOpenInNormalPvpFlow(); }); };
				OnCloseButton();
			}, null));
		}
		else if(ids.Count > 0)
		{
			Singleton<SessionManager>.instance.BuySingleBooster(ids, delegate(ServerUtilities.BaseResponse resp) {
				// On a purchase error the flow stops and the popup stays open.
				if(resp.error != null)
				{
					return;
				}

				LetsButtonCallback();
			});
		}
		else
		{
			LetsButtonCallback();
		}
	}

	/// <summary>
	/// Starts the match for the selected map and level on the server, then applies the returned
	/// item counts. A count of zero removes the item from MatchManager's current list, and a
	/// positive count adds it when CanAddPvpItem allows.
	/// </summary>
	private void LetsButtonCallback()
	{
		Singleton<SessionManager>.instance.StartPvp(Singleton<MatchManager>.instance.SelectedMapID,
		                                            Singleton<MatchManager>.instance.SelectedLevelID,
		                                            delegate(ServerUtilities.PvpResponse resp) {
			if(resp.error != null)
			{
				return;
			}

			foreach(KeyValuePair<string, int> kvp in resp.itemQuantity)
			{
				Singleton<UserProfileManager>.instance.UpdateItemCount(kvp.Key, kvp.Value);

				if(kvp.Value == 0)
				{
					Singleton<MatchManager>.instance.RemovePvpItemToCurrentList(kvp.Key);
				}
				else if(Singleton<MatchManager>.instance.CanAddPvpItem(kvp.Key))
				{
					Singleton<MatchManager>.instance.AddPvpItemToCurrentList(kvp.Key);
				}
			}

			StartCoroutine(LetsButtonCallbackCoroutine());
		});
	}

	/// <summary>
	/// When the menu exists, plays the stamina-use animation from the button icon's screen position
	/// and waits for it. Then the popup closes and goCallback runs.
	/// </summary>
	private IEnumerator LetsButtonCallbackCoroutine()
	{
		if(BasicMenuController.Instantiated)
		{
			yield return StartCoroutine(BasicMenuController.instance.UseResource(_camera.WorldToScreenPoint(_findOpponentButton.IconButton(1).gameObject.transform.position), ShopDataModel.ShopItemType.Stamina, 1, true));
		}
		
		OnCloseButton();
		
		if(_localModel.goCallback != null)
		{
			_localModel.goCallback();
		}
	}

	/// <summary>
	/// Head-to-head version of LetsButton. It has no stamina check, and its currency failure
	/// reopens this popup through ReOpenInH2HFlow instead of the map level.
	/// </summary>
	private void OnLetsH2HButton()
	{
		List<string> ids = Singleton<MatchManager>.instance.GetIdsOfCurrentBoostItems();
		
		int price = 0;
		foreach(string id in ids)
		{
			price += CacheManager.boostItemDM[id].price;
		}

		if(!IAPManager.HaveEnoughCurrency(price, PurchaseCurrency.Food))
		{
			PopupManager.ShowPopup(PopupDataModel.CancelOk(_textStrings["ui_title_notification"], _textStrings["ui_body_notification"], 
			                                               delegate() { 
				OnUICloseReady = delegate() { PopupDataModel.ShowCurrencyPopup(ShopDataModel.ShopItemType.Food, delegate() { ReOpenInH2HFlow(); }, delegate() { ReOpenInH2HFlow(); }); };
				OnCloseButton();
			}, null));
		}
		else if(ids.Count > 0)
		{
			Singleton<SessionManager>.instance.BuySingleBooster(ids, delegate(ServerUtilities.BaseResponse resp) {
				if(resp.error != null)
				{
					return;
				}
				
				LetsH2HCallback();
			});
		}
		else
		{
			LetsH2HCallback();
		}
	}

	/// <summary>
	/// Uses the first match request, so MatchRequestList must not be empty. A server error goes to
	/// the rejection flow.
	/// </summary>
	private void LetsH2HCallback()
	{
		Singleton<SessionManager>.instance.StartH2H(Singleton<MatchManager>.instance.MatchRequestList[0].matchReferenceId, 
		                                            delegate(ServerUtilities.PvpResponse resp) {
			if(resp.error != null)
			{
				InvalidHeadToHead();
				return;
			}
			
			// After success the button stops bouncing, loses its collider and is hidden, so it
			// can't be pressed again.
			_findOpponentButton.gameObject.animation.Stop("SpecialPiece_Bounce");
			_findOpponentButton.gameObject.collider.enabled = false;
			_findOpponentButton.gameObject.EnableRenderRecursively(false);
			
			foreach(KeyValuePair<string, int> kvp in resp.itemQuantity)
			{
				Singleton<UserProfileManager>.instance.UpdateItemCount(kvp.Key, kvp.Value);
				
				if(kvp.Value == 0)
				{
					Singleton<MatchManager>.instance.RemovePvpItemToCurrentList(kvp.Key);
				}
				else if(Singleton<MatchManager>.instance.CanAddPvpItem(kvp.Key))
				{
					Singleton<MatchManager>.instance.AddPvpItemToCurrentList(kvp.Key);
				}
			}
			
			StartCoroutine(StartHeadToHeadFlow());
		});
	}

	/// <summary>
	/// Waits frame by frame until MatchManager reports ReadyToMatch, then closes the popup and runs
	/// goCallback.
	/// </summary>
	private IEnumerator StartHeadToHeadFlow()
	{
		while(Singleton<MatchManager>.instance.h2hState != MatchManager.H2HState.ReadyToMatch)
		{
			yield return 0;
		}

		OnCloseButton();
	
		if(_localModel.goCallback != null)
		{
			_localModel.goCallback();
		}

		yield return 1;
	}

	private void ReOpenInNormalPvpFlow()
	{
		Singleton<ToolManager>.instance.MapOpenLevel();
	}

	/// <summary>
	/// Opens a fresh select-boost popup. Its go callback searches for an opponent, and its dismiss
	/// callback dismisses the map popup and the head-to-head.
	/// </summary>
	private void ReOpenInH2HFlow()
	{
		PopupManager.ShowPopup(
			PopupDataModel.SelectBoost(
				delegate ()
		     	{
					Singleton<ToolManager>.instance.MapSearchOpponent();
				}, delegate ()
				{
					Singleton<ToolManager>.instance.MapDismissPopUpCallback();
					Singleton<MatchManager>.instance.DismissH2HCallback(null);
				}
			),
			SceneTransitionManager.Scene.SelectBoostPopupScene, true, true);
	}
	
	/// <summary>
	/// The flag makes this cleanup run once even if OnDestroy is reached again. It destroys the
	/// list object and turns touch back on after Start disabled it.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if(!_isDestroyed)
		{
			_isDestroyed = true;

			if(_listGameObject != null)
			{
				Destroy(_listGameObject);
			}

			Singleton<TouchKitManager>.instance.TouchEnabled = true;
		}
	}
}
