using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static ServerUtilities;
using Holoville.HOTween;

/// <summary>
/// If we need to use any coroutine in any destroy method, we will need to set object active in false before that, instead of destroying it.
/// The reason for that is explained here http://docs.unity3d.com/ScriptReference/MonoBehaviour.OnDestroy.html
/// "When destroying the attached script, this function will be called after all other MonoBehaviour functions have been called in the same object"
/// So it means that OnDestroy doesn't unregister it from the StartCoroutine, so it will continue executing it. At the end of the coroutine it will throw a null pointer exception.
/// </summary>
public class BasicMenuController : MonoBehaviour
{
	#region constants
	public enum PopUpState
	{
		Up,
		Hide
	}
	const int LIST_FIRST_POSITION = -335;
	const int RES_UI_LARGE_VALUE = 99999;
	const int RES_UI_SMALL_VALUE = 99;
	#endregion
	
	#region inspector
	[SerializeField] UIButton[] _buttons;
	[SerializeField] UIButton _topLeftButton;
	[SerializeField] UIButton _topRighttButton;
	[SerializeField] UIButton _leftButton;
	[SerializeField] tk2dSprite _leftButtonIcon;
	[SerializeField] UIButton _rightButton;
	[SerializeField] UIButton _floatingButton;
	[SerializeField] tk2dSprite _topLeftBtnIcon;
	[SerializeField] tk2dSprite _topRightBtnIcon;
	[SerializeField] tk2dSprite _rightButtonIcon;
	[SerializeField] tk2dSprite _floatingButtonIcon;
	[SerializeField] UIScore _textMoney;
	[SerializeField] UIScore _uiScoreFood;
	[SerializeField] UIScore _textStamina;
	[SerializeField] BlackLayer _blackLayer;
	[SerializeField] GameObject _tutorialArrow;
	[SerializeField] tk2dCamera Tk2dCamera;
	[SerializeField] PageableScrollableList _friendPageableList;
	[SerializeField] GameObject _listGameObject;
	[SerializeField] GameObject _sliderTopLimit;
	[SerializeField] GameObject _sliderBottomLimit;
	[SerializeField] GameObject _popUpContainerObj;
	[SerializeField] GameObject _popUpCollider;
	[SerializeField] GameObject _listLeftTop;
	[SerializeField] GameObject _listRightBottom;
	[SerializeField] tk2dSprite _getFriendsImage;
	//Gifts
	[SerializeField] GameObject _giftTopGameObject;
	[SerializeField] GameObject _giftBottomGameObject;
	[SerializeField] tk2dTextMesh _giftCount;
	//Inbox
	[SerializeField] GameObject _mailTopGameObject;
	[SerializeField] GameObject _mailBottomGameObject;
	[SerializeField] tk2dTextMesh _mailCount;
	//Plus image
	[SerializeField] GameObject _crystalsPlus;
	[SerializeField] GameObject _foodPlus;
	[SerializeField] GameObject _staminaPlus;
	//Stamina counter
	[SerializeField] GameObject _staminaTimerGameObject;
	[SerializeField] tk2dTextMesh _staminaTimer;
	//New thingies
	[SerializeField] GameObject _newThingiesGameObject;
	//Ranking time left
	[SerializeField] tk2dTextMesh _rankingTimeLeft;
	[SerializeField] tk2dTextMesh _rankingTimeUnit;
	[SerializeField] GameObject _sliderIcon;
	[SerializeField] ResourceAnimationCameraBehaviour _resourceAnimationCameraBehaviour;
	[SerializeField] AudioClip _audioMoney;
	[SerializeField] AudioClip _audioFood;
	[SerializeField] AudioClip _audioCoffe;
	#endregion
	
	#region private members
	bool _isCreated = false;
	bool _isDestroyed = false;
	SceneTransitionManager.Scene _currentScene;
	bool _destroyFriendPopUp = false;
	bool _init = false;
	
	Camera TouchCamera;
	Vector3 _screenBottom;
	Vector3 _newPos;
	float _movementTime = 0.2f;
	PopUpState _state = PopUpState.Hide;
	Holoville.HOTween.Sequence _seq;
	Transform _popUpContainer;
	BlackLayer _blayerInstance;
	GameObject _arrowInstance;
	int _currentMoneyValue = -1;
	int _currentFoodValue = -1;
	int _currentStaminaValue = -1;
	bool _isFriendsAchievementComplete = false;
	List<FriendDataModel> _friendList;
	#endregion

	#region static
	static BasicMenuController _instance = null;
	#endregion

	#region getters and setters
	public PopUpState SliderState
	{
		get { return _state; }
	}
	#endregion
	
	#region unity methods	
	/// <summary>
	/// Init waits for the online ready state; until then Update skips the resource and scene logic
	/// because _init and _isCreated stay false.
	/// </summary>
	void Start ()
	{
		//hack to avoid null referencesr -_-
		_instance = this;
		//Init
		InitializationManager.instance.ExecuteOnState(InitializationManager.State.OnlineReady, Init);
		if(!TutorialState.IsDone)
		{
			EnableButtons(false);
		}
		// The friends total decides whether the ranking list ends with the invite row, so it is
		// fetched once at start.
		StartCoroutine(GetFriendsAmount(0));
	}
	
	void Update()
	{
		if(_init)
		{
			// The flag is cleared before the refresh so one request from the profile manager
			// causes a single update.
			if( UserProfileManager.instance.UpdateEnergy )
			{
				UserProfileManager.instance.UpdateEnergy = false;
				UpdateStamina();
			}
			UpdateStaminaCounter();
		}
		if( _isCreated )
		{
			SceneTransitionManager.Scene _scene = SceneTransitionManager.CurrentScene;
			// The buttons are switched only once per scene change, and only when the transition
			// manager allows a transition out; otherwise the check repeats next frame.
			if(_currentScene != _scene && SceneTransitionManager.readyToTransitionOut)
			{
				//Reset scene
				_currentScene = _scene;
				switch(_currentScene)
				{
				case SceneTransitionManager.Scene.MapScene:
					if(TutorialState.IsDone)
					{
					_popUpContainerObj.SetChildrenActiveRecursively(true);
					}
					_floatingButton.gameObject.SetChildrenActiveRecursively(true);
					_floatingButton.messageName = "OnWorldMapButton";
					_floatingButtonIcon.spriteId = _floatingButtonIcon.GetSpriteIdByName("BtnIcon_WorldMap");
					_leftButton.messageName = "ShopButtonFunction";
					_leftButtonIcon.spriteId = _leftButtonIcon.GetSpriteIdByName("BtnIcon_Shop");
					_rightButton.messageName = "InventoryButton";
					// Sprite ids for the right icon are looked up through the left icon; this
					// works only while both sprites share one collection.
					_rightButtonIcon.spriteId = _leftButtonIcon.GetSpriteIdByName("BtnIcon_Home");
					_topLeftButton.messageName = "SettingsButtonFunction";
					_topLeftBtnIcon.spriteId = _topLeftBtnIcon.GetSpriteIdByName("BtnIcon_Settings");
					_topRighttButton.messageName = "OnAchievementsButton";
					_topRightBtnIcon.spriteId = _topRightBtnIcon.GetSpriteIdByName("Btn_Achievements");
					break;
				case SceneTransitionManager.Scene.InventoryScene:
					_popUpContainerObj.SetChildrenActiveRecursively(false);
					_floatingButton.gameObject.SetChildrenActiveRecursively(false);
					_leftButton.messageName = "ShopButtonFunction";
					_leftButtonIcon.spriteId = _leftButtonIcon.GetSpriteIdByName("BtnIcon_Shop");
					_rightButton.messageName = "GoToMapButton";
					_rightButtonIcon.spriteId = _leftButtonIcon.GetSpriteIdByName("BtnIcon_Play");
					_topLeftButton.messageName = "SettingsButtonFunction";
					_topLeftBtnIcon.spriteId = _topLeftBtnIcon.GetSpriteIdByName("BtnIcon_Settings");
					_topRighttButton.messageName = "OnAchievementsButton";
					_topRightBtnIcon.spriteId = _topRightBtnIcon.GetSpriteIdByName("Btn_Achievements");
					break;
				case SceneTransitionManager.Scene.CollectionScene:
					_popUpContainerObj.SetChildrenActiveRecursively(false);
					_floatingButton.gameObject.SetChildrenActiveRecursively(false);
					// Only this scene sets the flag, and nothing in this class reads or resets it.
					_destroyFriendPopUp = true;
					_leftButton.gameObject.SetChildrenActiveRecursively(true);
					_leftButton.messageName = "InventoryButton";
					_leftButtonIcon.spriteId = _leftButtonIcon.GetSpriteIdByName("BtnIcon_Inventory");
					_rightButton.gameObject.SetChildrenActiveRecursively(true);
					_rightButton.messageName = "GoToMapButton";
					_rightButtonIcon.spriteId = _leftButtonIcon.GetSpriteIdByName("BtnIcon_Home");
					break;
				}
			}
			
			//Actions because we force to update the visuals
			_newThingiesGameObject.SetActive(UserProfileManager.instance.NewCreaturesCount > 0 && _scene == SceneTransitionManager.Scene.MapScene && TutorialState.IsDone);
			SetListPosition();
			
			//Mails
			int mails = UserProfileManager.instance.UserFriendRequest.Count;
			if( mails > 0 )
			{
				_mailTopGameObject.SetChildrenActiveRecursively(true);
				_mailBottomGameObject.SetChildrenActiveRecursively(true);
				_mailCount.text = mails.ToString();
				_mailCount.Commit();
			}
			else
			{
				_mailTopGameObject.SetChildrenActiveRecursively(false);
				_mailBottomGameObject.SetChildrenActiveRecursively(false);
			}
			
			//Gifts
			int gifts = UserProfileManager.instance.UserGift.Count;
			if( gifts > 0 )
			{
				_giftTopGameObject.SetChildrenActiveRecursively(true);
				_giftBottomGameObject.SetChildrenActiveRecursively(true);
				_giftCount.text = gifts.ToString();
				_giftCount.Commit();
			}
			else
			{
				_giftTopGameObject.SetChildrenActiveRecursively(false);
				_giftBottomGameObject.SetChildrenActiveRecursively(false);
			}
		}
	}
	#endregion
	
	#region public methods
	/// <summary>
	/// Updates the money, create values from than the first time and numbers from 0 to the current value in the rest of the cases
	/// </summary>
	/// <param name="firstTime">
	/// If true, we will create an inmediate value
	/// </param>
	public void UpdateMoney(bool firstTime = false)
	{
		int value =  UserProfileManager.instance.UserProfile.moneyCount;
		if(value != _currentMoneyValue)
		{
			//if the new value is greater than the older, play coin sound
			if(value > _currentMoneyValue && _currentMoneyValue > -1 && !LoadingPopupManager.Displayed)
			{
				AudioManager.instance.PlaySfx(_audioMoney);
			}
			// Values above the cap show the cap plus a plus sign with no counting animation; the
			// stored value is still the real one, so a later drop counts down from it.
			if(value > BasicMenuController.RES_UI_LARGE_VALUE)
			{
				_textMoney.SetScore(BasicMenuController.RES_UI_LARGE_VALUE);
				_crystalsPlus.SetActive(true);
			}
			else
			{
				if(firstTime)
				{
					_textMoney.SetScore(value);
				}
				else
				{
					StartCoroutine(UpdateMoneyCoroutine(_currentMoneyValue, value));
				}
				_crystalsPlus.SetActive(false);
			}
			_currentMoneyValue = value;
		}
	}
	
	/// <summary>
	/// This coroutine will increase or decrease the value from the oldValue to the newValue
	/// </summary>
	IEnumerator UpdateMoneyCoroutine(int oldValue, int newValue)
	{
		// Steps down by at most 10 per frame and never past the target, so the last step lands
		// exactly on newValue. Example: 35 to 12 shows 25, 15, 12.
		while(oldValue > newValue)
		{
			oldValue -= Mathf.Min(10, oldValue - newValue);
			_textMoney.SetScore(oldValue);
			// A wait of float.MinValue has already elapsed, so each step takes about one frame.
			yield return new WaitForSeconds(float.MinValue);
		}
		// Only one of the two loops can run, since the first loop ends with oldValue equal to or
		// above newValue.
		if(newValue > oldValue)
		{
			while(newValue > oldValue)
			{
				oldValue += Mathf.Min(10, newValue - oldValue);
				_textMoney.SetScore(oldValue);
				yield return new WaitForSeconds(float.MinValue);
			}
		}
	}
	
	/// <summary>
	/// Updates the food, create values from than the first time and numbers from 0 to the current value in the rest of the cases
	/// </summary>
	/// <param name="firstTime">
	/// If true, we will create an inmediate value
	/// </param>
	public void UpdateFood(bool firstTime = false)
	{
		//If we are in the result popup scene we don't want to count this food, because the inventory is not updated yet, so we have to calculate it manually
		int extraFood = 0;
		// On the first call after a match the profile already includes the round's food, so it is
		// subtracted and the later non-first update counts it up.
		if(MatchManager.instance.matchRoundResult != null && firstTime)
		{
			extraFood = MatchManager.instance.matchRoundResult.playerTotalFood;
		}
		int value =  UserProfileManager.instance.UserProfile.foodCount - extraFood;
		if(value != _currentFoodValue)
		{
			//if the new value is greater than the older, play food sound
			if(value > _currentFoodValue && !LoadingPopupManager.Displayed)
			{
				AudioManager.instance.PlaySfx(_audioFood);
			}
			if(value > BasicMenuController.RES_UI_LARGE_VALUE)
			{
				_uiScoreFood.SetScore(BasicMenuController.RES_UI_LARGE_VALUE);
				_foodPlus.SetActive(true);
			}
			else
			{
				if(firstTime)
				{
					_uiScoreFood.SetScore(value);
				}
				else
				{
					StartCoroutine(UpdateFoodCoroutine(_currentFoodValue, value));
				}
				_foodPlus.SetActive(false);
			}
			_currentFoodValue = value;
		}
	}
	
	/// <summary>
	/// This coroutine will increase or decrease the value from the oldValue to the newValue
	/// </summary>
	IEnumerator UpdateFoodCoroutine(int oldValue, int newValue)
	{
		// Same stepping as the money counter but 200 per frame. Example: 0 to 450 shows 200, 400,
		// 450.
		while(oldValue > newValue)
		{
			oldValue -= Mathf.Min(200, oldValue - newValue);
			_uiScoreFood.SetScore(oldValue);
			yield return new WaitForSeconds(float.MinValue);
		}
		if(newValue > oldValue)
		{
			while(newValue > oldValue)
			{
				oldValue += Mathf.Min(200, newValue - oldValue);
				_uiScoreFood.SetScore(oldValue);
				yield return new WaitForSeconds(float.MinValue);
			}
		}
	}
	
	/// <summary>
	/// Updates the stamina, create values from than the first time and numbers from 0 to the current value in the rest of the cases
	/// </summary>
	void UpdateStamina(bool firstTime = false)
	{
		int value =  UserProfileManager.instance.UserProfile.localStaminaCount;
		if(value != _currentStaminaValue)
		{
			// Any change, rise or fall, plays the coffee sound unless the loading popup is shown.
			if(!LoadingPopupManager.Displayed) AudioManager.instance.PlaySfx(_audioCoffe);
			if(value > BasicMenuController.RES_UI_SMALL_VALUE)
			{
				_textStamina.SetScore(BasicMenuController.RES_UI_SMALL_VALUE);
				_staminaPlus.SetActive(true);
			}
			else
			{
				if(firstTime)
				{
					_textStamina.SetScore(value);
				}
				else
				{
					StartCoroutine(UpdateStaminaCoroutine(_currentStaminaValue, value));
				}
				_staminaPlus.SetActive(false);
			}
			_currentStaminaValue = value;
		}
	}
	
	/// <summary>
	/// This coroutine will increase or decrease the value from the oldValue to the newValue
	/// </summary>
	IEnumerator UpdateStaminaCoroutine(int oldValue, int newValue)
	{
		// Stamina moves one unit per frame because its range tops out at RES_UI_SMALL_VALUE.
		while(oldValue > newValue)
		{
			oldValue -= 1;
			_textStamina.SetScore(oldValue);
			yield return new WaitForSeconds(float.MinValue);
		}
		if(newValue > oldValue)
		{
			while(newValue > oldValue)
			{
				oldValue += 1;
				_textStamina.SetScore(oldValue);
				yield return new WaitForSeconds(float.MinValue);
			}
		}
	}
	
	/// <summary>
	/// Updates the timer.
	/// </summary>
	void UpdateStaminaCounter()
	{
		int staminaTime = UserProfileManager.instance.UserProfile.localFreeStaminiaCount;
		// Five is the free stamina cap used here; at or above it the timer is hidden, and below
		// it the timer is shown.
		if(staminaTime < 5) //We don't update the time only when we are in full stamina
		{
			_staminaTimerGameObject.SetActive(true);
			long timeSpan = UserProfileManager.instance.UserProfile.staminaRecoveryAt;
			// The remainder against the energy interval turns the time to the final recovery into
			// the time to the next single point. Example: 25 minutes left with a 10 minute
			// interval shows 5 minutes. A negative remainder, once recovery time has passed,
			// leaves the last text in place.
			long staminaCountDown = (long)(TimeUtility.ConvertMilisecondsToSeconds(timeSpan - TimeUtility.ServerTs)%TimeUtility.ConvertMinutesToSeconds(CacheManager.constantsDM.energyTime));
			if(staminaCountDown >= 0)
			{
				// Convert.ToInt16 throws when the countdown exceeds 32767 seconds, so the energy
				// interval must stay below that.
				_staminaTimer.text = TimeUtility.ConvertSecondsToTextTime(Convert.ToInt16(staminaCountDown));
				_staminaTimer.Commit();
			}
		}
		else
		{
			_staminaTimerGameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Inits the BasicMenuInstantiacion and declare its values from the cache
	/// </summary>
	public void Init()
	{
		_popUpContainer = _popUpContainerObj.transform;
		TouchCamera = Tk2dCamera.camera;
		// The screen bottom is captured once at Init; slide distances are measured from it, so a
		// later resolution change is not reflected.
		_screenBottom = TouchCamera.ScreenToWorldPoint(new Vector3(Screen.width/2, 0, _popUpContainer.position.z));
		UpdateFood(true);
		UpdateMoney(true);
		UpdateStamina(true);
		UserProfileManager.instance.ResetListCoffeeTimer();
		_friendPageableList.SetconfigureInstance(ConfigureFriendsInstance);
		_friendPageableList.SetPaginationCallback(CallbackPaginationList);
		_friendPageableList.SetconfigureLoadingInstance(ConfigureLoadingFriendsInstance);
		_init = true;
		_isCreated = true;

		// A y scale of -1 flips the slider arrow to its hidden look; ShowSlide sets it back to 1.
		_sliderIcon.transform.localScale = new Vector3(1,-1,1);
	}
	
	/// <summary>
	/// Configures the pageable list instance, this method is called when the list needs an instance
	/// </summary>
	/// <param name='row'>
	/// Instance that has to be configured
	/// </param>
	/// <param name='i'>
	/// List row
	/// </param>
	void ConfigureFriendsInstance(Transform row, int i)
	{
		FriendItemBehaviour friendItem = row.GetComponent<FriendItemBehaviour>();
		// Only the last row can be the invite row, and only when it carries the isLastPageElement
		// flag.
		bool isLastRow = i == _friendList.Count -1;

		friendItem.FriendId = _friendList[i].id;
		friendItem.FriendName = _friendList[i].nickname;
		
		if( isLastRow && _friendList[i].isLastPageElement )
		{
			friendItem.IsLastElement = true;
			friendItem.ConfigureOpenSearchBtn(_friendList[i].id, _friendPageableList.camera, InviteFriendCallback);
			friendItem.ConfigureCharacterRewardBtn(_friendList[i].id, _friendPageableList.camera, OnSlideOutCallBack);
			friendItem.InitFriendProm();
		}
		else
		{
			friendItem.FriendRank = _friendList[i].rank;
			friendItem.FriendScore = _friendList[i].score;
			friendItem.status = _friendList[i].status;
			friendItem.CoffeeTimeout = _friendList[i].coffeeTimeout;
			friendItem.LastWeekWinner = _friendList[i].lastWeekWinner;
			friendItem.ConfigureCoffee(_friendList[i].id, _friendPageableList.camera, SendCoffeeCallback);
			friendItem.ConfigureChallenge(_friendList[i].id, _friendPageableList.camera, ChallengeFriendCallBack);
			// The id "-1" is treated as the player's own row, the same as a match with the profile
			// id.
			bool isMyProfile = _friendList[i].id == "-1"|| _friendList[i].id == UserProfileManager.instance.UserProfile.id;
			friendItem.Init(isMyProfile, AppConfig.Server + "/user/"+_friendList[i].id+"/thumb");
		}
	}
	
	/// <summary>
	/// Configures the loading row in the pageable list.
	/// </summary>
	/// <param name='row'>
	/// Instance that has to be configured
	/// </param>
	/// <param name='i'>
	/// List index
	/// </param>
	void ConfigureLoadingFriendsInstance(Transform row, int i)
	{
		FriendItemBehaviour friendItem = row.GetComponent<FriendItemBehaviour>();
		friendItem.SetLoading();
	}
	
	/// <summary>
	/// Callback which has to be called when the user requires a new pagination request
	/// </summary>
	/// <param name='page'>
	/// what page we need to load
	/// </param>
	void CallbackPaginationList(int page)
	{
		StartCoroutine(GetMyFriendsCoroutine(0, page));
	}

	/// <summary>
	/// Gets my friends from the server
	/// </summary>
	/// <param name='timeToStart'>
	/// time to start
	/// </param>
	/// <param name='page'>
	/// Page.
	/// </param>
	IEnumerator GetMyFriendsCoroutine(float timeToStart, int page = 0)
	{
		// IsWaiting is set before the delay so the list does not ask for the same page again while
		// a retry waits.
		_friendPageableList.IsWaiting = true;
		yield return new WaitForSeconds(timeToStart);
		// Stops when the slider closed or the object was destroyed during the wait; the check is
		// repeated in the callback because the reply can arrive after either.
		if(_isDestroyed || _state == PopUpState.Hide)
		{
			yield break;
		}
		SessionManager.instance.GetMyFriends(10, page, string.Empty, (FriendResponse resp) => {
			_friendPageableList.IsWaiting = false;
			if(_isDestroyed || _state == PopUpState.Hide)
			{
				return;
			}
			if(resp.error != null)
			{
				// On error the same page is asked for again after 5 seconds, with no retry limit
				// while the slider stays open.
				StartCoroutine(GetMyFriendsCoroutine(5f, page));
				return;
			}
			foreach(FriendDataModel friend in resp.friends.Values)
			{
				// Friends with an empty or null nickname are left out of the list and get no
				// coffee timer.
				if(friend.nickname != null && friend.nickname != string.Empty)
				{
					UserProfileManager.instance.SetFriendCoffeeTimer(friend.id, friend.coffeeTimeout);
					_friendList.Add(friend);
				}
			}
			_friendPageableList.IsLastPage = resp.isLastPage;
			// The placeholder invite row is added only on the last page and only while the friends
			// achievement is not yet complete.
			if(_friendPageableList.IsLastPage && !_isFriendsAchievementComplete)
			{
				//list is full
				FriendDataModel fakeSearch = new FriendDataModel();
				fakeSearch.id = "fakeId";
				fakeSearch.nickname = "fakename";
				fakeSearch.isLastPageElement = true;
				_friendList.Add(fakeSearch);
				_friendPageableList.ReloadData(_friendList.Count);
			}
			else
			{
				_friendPageableList.ReloadData(_friendList.Count);
			}
			// One entry is the smallest list that still shows the hint image, which covers both a
			// single friend and the invite row alone.
			if(_friendList.Count > 1)
			{
				_getFriendsImage.gameObject.SetActive(false);
			}
			else
			{
				_getFriendsImage.gameObject.SetActive(true);
			}
		});	
	}
	
	/// <summary>
	/// Get amount of user's friends
	/// </summary>
	IEnumerator GetFriendsAmount(float timeToStart)
	{
		if(timeToStart > 0)
		{
			yield return new WaitForSeconds(timeToStart);
		}
		if (_isDestroyed) {
			yield break;	
		}
		SessionManager.instance.GetUserStat(StatType.TOTAL_FRIENDS, (StatsResponse resp) => {
			if(_isDestroyed)
			{
				return;
			}
			if(resp.error != null)
			{
				StartCoroutine(GetFriendsAmount(5f));
				return;
			}
			// A null value counts as zero friends; a non-numeric value throws in Convert.ToInt32.
			int friends = resp.value != null? Convert.ToInt32(resp.value.ToString()) : 0;
			
			int totalFriends = 0;
			// When several social achievements exist, the last one found decides the target; with
			// none the target stays 0 and any count completes it.
			foreach(AchievementDataModel achievement in CacheManager.achievementDm.Values)
			{
				if(achievement.type == AchievementDataModel.achievementType.Social)
				{
					totalFriends = Convert.ToInt32(achievement.comparison) + 1;
				}
			}
			
			if(friends >= totalFriends)
			{
				_isFriendsAchievementComplete = true;
			}
		});	
	}
	#endregion
	
	#region local methods
	void GoToMapButton()
	{
		//Clear creatures badges
		UserProfileManager.instance.ClearCreaturesBadges();
		SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene);
		Reporting.instance.TrackScreenTransition("map");
	}
	
	void InventoryButton()
	{
		//If tutorial is not finished
		if(!TutorialState.IsDone)
		{
			TutorialState.FinishStep = true;
			return;
		}
		SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.InventoryScene);
		Reporting.instance.TrackScreenTransition("lab");
	}
	
	/// <summary>
	/// The friends slider is closed first so the popup does not open over it; touch input stays off
	/// until the popup calls OutPopUpCallback.
	/// </summary>
	void SettingsButtonFunction()
	{
		if(_state == PopUpState.Up)
		{
			ShowHidePopUp();
		}
		InPopUpcallback();
		PopupManager.ShowPopup(PopupDataModel.Settings(OutPopUpCallback), SceneTransitionManager.Scene.SettingsPopUpScene);
		Reporting.instance.TrackScreenTransition("settings");
	}
	
	void ShopButtonFunction()
	{
		//If tutorial is not finished
		if(!TutorialState.IsDone)
		{
			TutorialState.FinishStep = true;
			return;
		}
		if(_state == PopUpState.Up)
		{
			ShowHidePopUp();
		}
		InPopUpcallback();
		PopupManager.ShowPopup(PopupDataModel.Shop(OutPopUpCallback), SceneTransitionManager.Scene.ShopPopUpScene);
		Reporting.instance.TrackScreenTransition("shop");
	}
	
	/// <summary>
	/// Callback when the player touches money, which will triger a shop popup where it will
	/// show the crystals tab
	/// </summary>
	void OnMoneyButton()
	{
		if(_state == PopUpState.Up)
		{
			ShowHidePopUp();
		}
		InPopUpcallback();
		PopupDataModel.ShowCurrencyPopup(ShopDataModel.ShopItemType.Crystal, null, OutPopUpCallback);
		Reporting.instance.TrackScreenTransition("crystals");
	}
	
	/// <summary>
	/// Callback when the player touches food, which will triger a shop popup where it will
	/// show the food tab
	/// </summary>
	void OnFoodButton()
	{
		if(_state == PopUpState.Up)
		{
			ShowHidePopUp();
		}
		InPopUpcallback();
		ShopDataModel.ShopItemType itemType = ShopDataModel.ShopItemType.Food;
		PopupDataModel.ShowCurrencyPopup(itemType, null, OutPopUpCallback);
		Reporting.instance.TrackScreenTransition("food");
	}
	
	/// <summary>
	/// Callback when the player touches stamina, which will triger a shop popup where it will
	/// show the stamina tab
	/// </summary>
	void OnStaminaButton()
	{
		if(_state == PopUpState.Up)
		{
			ShowHidePopUp();
		}
		InPopUpcallback();
		PopupManager.ShowPopup(PopupDataModel.CoffeShop(null, OutPopUpCallback), SceneTransitionManager.Scene.CoffeShopPopUpScene);
		Reporting.instance.TrackScreenTransition("coffee_shop");
	}
	
	/// <summary>
	/// Goes to world map button.
	/// </summary>
	void OnWorldMapButton()
	{
		SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.WorldMapScene);
	}
	
	/// <summary>
	/// Callback when the player touches the achievements button
	/// </summary>
	void OnAchievementsButton()
	{
		if(_state == PopUpState.Up)
		{
			ShowHidePopUp();
		}
		InPopUpcallback();
		PopupManager.ShowPopup(PopupDataModel.Achievement(OutPopUpCallback), SceneTransitionManager.Scene.AchievementPopUpScene);
	}
	
	/// <summary>
	/// Opens the mobage popup.
	/// </summary>
	IEnumerator OpenMobage()
	{
		UIBlocker.StartBlockingInput();
		yield return new WaitForSeconds(0.4f);
		Ixdalor.SocialService.showCommunityUI();
		UIBlocker.StopBlockingInput();
	}
	#endregion
	
	#region public methods
	public void ShowHidePopUp()
	{
		switch(_state)
		{
		case PopUpState.Up:
			HideSlide ();
			OnSlideOutCallBack();
			break;
			
		case PopUpState.Hide:
			ShowSlide();
			OnSlideInCallBack();
			Reporting.instance.TrackScreenTransition("friend");
			break;
		}
		// ShowSlide and HideSlide only set the target position and state; the tween that moves the
		// container is built and started here.
		MoveSequence().Play();
	}
	
	public void HideSliderPopUp()
	{
		// Hides only when the container is active; in the inventory and collection scenes it is
		// turned off, so nothing moves.
		if(_state == PopUpState.Up && _popUpContainerObj.activeSelf)
		{
			HideSlide();
			MoveSequence().Play();
			OnSlideOutCallBack();
		}
	}
	
	void OnGiftButtonPressed()
	{
		SetThisBeforeOpenPopUP();
		// The popup opens from a callback at the end of the slide-out tween, so it appears only
		// after the slider has closed.
		_seq.AppendCallback(GoToGift);
		Reporting.instance.TrackScreenTransition("gifts");
	}
	
	void OnInboxButtonPressed()
	{
		SetThisBeforeOpenPopUP();
		_seq.AppendCallback(GoToInbox);
		Reporting.instance.TrackScreenTransition("inbox");
	}
	
	void OnAddFriendButtonPressed()
	{
		SetThisBeforeOpenPopUP();
		_seq.AppendCallback(GoToSearchFriends);
		Reporting.instance.TrackScreenTransition("ranking");
	}
	
	/// <summary>
	/// Callback when the player presses send coffee button
	/// </summary>
	/// <param name='source'>
	/// Friend structure
	/// </param>
	void SendCoffeeCallback(tk2dButton source)
	{
		FriendDataModel friend = null;
		// The friend found here is never used; the gift is sent with the button id.
		foreach(FriendDataModel f in _friendList)
		{
			if(f.id == source.Id)
			{
				friend = f;
				break;
			}
		}
		SessionManager.instance.SendGift(source.Id, "9999", (BaseResponse resp) => {
			if(resp.error != null)
			{
				return;
			}
			UserProfileManager.instance.ResetFriendCoffeeTimer(source.Id);
			ButtonManager.instance.ResetButtonPress();
		});
	}
	
	/// <summary>
	/// Callback when the player presses challenge friend button
	/// </summary>
	/// <param name='source'>
	/// Friend structure
	/// </param>
	void ChallengeFriendCallBack(tk2dButton source)
	{
		string friendName = string.Empty;
		foreach(FriendDataModel f in _friendList)
		{
			if(f.id == source.Id)
			{
				friendName = f.nickname;
				break;
			}
		}
		// The slider is toggled closed before the challenge opens; this expects it to be open, as
		// it is when its buttons can be pressed.
		ShowHidePopUp ();
		H2HManager.instance.ShowH2HToChallengeOpponent(source.Id, friendName);
	}
	
	/// <summary>
	/// Callback when the player presses the invite friend button
	/// </summary>
	void InviteFriendCallback(tk2dButton source)
	{
		OnAddFriendButtonPressed();
	}
	#endregion
	
	#region private methods
	void SetThisBeforeOpenPopUP()
	{
		HideSlide ();
		MoveSequence().Play();
	}
	
	void GoToSearchFriends()
	{
		InPopUpcallback();
		PopupManager.ShowPopup(PopupDataModel.SearchFriend(OutPopUpCallback), SceneTransitionManager.Scene.SearchFriendsPopUpScene);
	}
	
	void GoToInbox()
	{
		InPopUpcallback();
		PopupManager.ShowPopup(PopupDataModel.Inbox(OutPopUpCallback, OutPopUpCallback), SceneTransitionManager.Scene.InboxPopUpScene);
	}
	
	void GoToGift()
	{
		InPopUpcallback();
		PopupManager.ShowPopup(PopupDataModel.Gift(OutPopUpCallback, null), SceneTransitionManager.Scene.GiftPopUpScene);
	}

	/// <summary>
	/// Enables the black layer, this function just calls the coroutine
	/// </summary>
	public void EnableBasicMenuBlackLayer()
	{
		StartCoroutine(InstantiateBlackscreenCoroutine());
	}
	/// <summary>
	/// Coroutine for creating the black layer when we are in the tutorial
	/// </summary>
	public IEnumerator InstantiateBlackscreenCoroutine()
	{
		_leftButton.gameObject.EnableRenderRecursively(true);
		_rightButton.gameObject.EnableRenderRecursively(true);

		UIButton button = null;
		// Only these two tutorial steps choose a button; at any other step button stays null and
		// the next access throws.
		if(TutorialState.CurrentStep == TutorialState.Step.ThirdMapShowShopBtn)
		{
			button = _leftButton;
		}
		if(TutorialState.CurrentStep == TutorialState.Step.ThirdMapShowInventoryBtn)
		{
			button = _rightButton;
		}
		
		//Enabling the button collider
		button.gameObject.collider.enabled = true;
		
		//Blackscreen
		_blayerInstance = (BlackLayer)Instantiate(_blackLayer);
		_blayerInstance.transform.parent = this.gameObject.transform;
		// Both the layer and the arrow go on layer 29, the same as each other.
		_blayerInstance.gameObject.layer = 29;
		_blayerInstance.transform.position = new Vector3(1000, 1000, this.gameObject.transform.position.z-10);
		BoxCollider _bc = (BoxCollider)_blayerInstance.gameObject.AddComponent(typeof(BoxCollider));
		_bc.center = Vector3.zero;
		// The button is raised to z -20 only after the black layer has finished fading in.
		yield return StartCoroutine(_blayerInstance.ShowLayerCoroutine());
		
		//Changing the actual position of the buttons from 0 to -20, so it will be guaranteed that they will appear over the blackscreen
		Vector3 pos = button.gameObject.transform.position;
		pos.z = -20;
		button.transform.position = pos;
		
		//Instantiate the arrow
		_arrowInstance = (GameObject)Instantiate(_tutorialArrow);
		_arrowInstance.gameObject.layer = 29;
		_arrowInstance.transform.parent = button.gameObject.transform;
		_arrowInstance.transform.Rotate(0,0,289);
		_arrowInstance.transform.position = new Vector3(pos.x, pos.y + 170, -20);
	}
	
	/// <summary>
	/// Disables the black layer. This function calls the coroutine.
	/// </summary>
	public void DisableBasicMenuBlackLayer()
	{
		StartCoroutine(DisableBlackLayerCoroutine());
	}
	/// <summary>
	/// Coroutine for disabling the black layer when we are in the tutorial
	/// </summary>
	public IEnumerator DisableBlackLayerCoroutine()
	{
		UIButton button = null;
		// The steps checked here are the ones after the steps used when the layer was shown, so
		// the same button is lowered again.
		if(TutorialState.CurrentStep == TutorialState.Step.ThirdMapOpenShopPopUp)
		{
			button = _leftButton;
		}
		if(TutorialState.CurrentStep == TutorialState.Step.ThirdMapGotoInventory)
		{
			button = _rightButton;
		}
		//Changing the actual position of the button back from -20 to 0
		Vector3 pos = button.gameObject.transform.position;
		pos.z = 0;
		button.transform.position = pos;
		//destroying the arrow
		if(_arrowInstance != null)
		{
			Destroy(_arrowInstance);
		}
		//hiding layer.
		if(_blayerInstance != null)
		{
			yield return StartCoroutine(_blayerInstance.HideLayerCoroutine());
			// The black layer is kept and only its collider turned off; a second enable creates a
			// new instance.
			_blayerInstance.gameObject.collider.enabled = false;
		}
	}
	
	/// <summary>
	/// Enables the buttons.
	/// </summary>
	/// <param name='option'>
	/// Option.
	/// </param>
	public void EnableButtons(bool option)
	{
		foreach(UIButton button in _buttons)
		{
			button.gameObject.EnableRenderRecursively(option);
			button.gameObject.collider.enabled = option;
		}
	}
	
	/// <summary>
	/// Callback list/inbox/gifts popup slide in
	/// </summary>
	void OnSlideInCallBack()
	{
		InPopUpcallback();
		//Init list
		_friendList = new List<FriendDataModel>();
		_friendPageableList.ResetList();
		_friendPageableList.ReloadData(_friendList.Count);
		
		_popUpCollider.SetActive(true);
	}
	
	/// <summary>
	/// Callback for list/inbox/gifts popup slide out.
	/// </summary>
	void OnSlideOutCallBack()
	{
		// Touch is turned back on before the slider collider is hidden.
		OutPopUpCallback();
		
		_popUpCollider.SetActive(false);
	}
	
	/// <summary>
	/// Callback when not showing overlays
	/// </summary>
	void OutPopUpCallback()
	{
		TouchKitManager.instance.TouchEnabled = true;
	}	
	
	/// <summary>
	/// Callback when showing overlays
	/// </summary>
	void InPopUpcallback()
	{
		_popUpCollider.SetActive(false);
		TouchKitManager.instance.TouchEnabled = false;
	}
	
	/// <summary>
	/// Nothing in this class calls this method.
	/// </summary>
	void PosisionatePopUp()
	{
		float distance = CalculateHowMuchHasToMove(_sliderTopLimit);
		_newPos = new Vector3(_popUpContainer.position.x, _popUpContainer.position.y + distance, _popUpContainer.position.z);
		MoveSequence().Play();
	}
	
	void ShowSlide ()
	{
		//Ranking time left
		int rankingTimeInDays = TimeUtility.GetLeftDays(GameStatesManager.instance.GameStates.rankingExpireAt, Utilities.RoundMethod.Ceiling);
		// Under one day left the unit switches to hours, rounded down, while days are rounded up.
		// Example: 30 hours left shows 2 days; 20 hours shows 20 hours.
		if(rankingTimeInDays > 1)
		{
			_rankingTimeUnit.text = LocalizationManager.instance.Get("ui_days");
		}
		else if(rankingTimeInDays == 1)
		{
			_rankingTimeUnit.text = LocalizationManager.instance.Get("ui_day");
		}
		else
		{
			rankingTimeInDays = TimeUtility.GetLeftHours(GameStatesManager.instance.GameStates.rankingExpireAt, Utilities.RoundMethod.Floor);
			if(rankingTimeInDays > 1)
			{
				_rankingTimeUnit.text = LocalizationManager.instance.Get("ui_hours");
			}
			else
			{
				_rankingTimeUnit.text = LocalizationManager.instance.Get("ui_hour");
			}
		}
		_rankingTimeLeft.text = rankingTimeInDays.ToString();
		_rankingTimeLeft.Commit();
		_rankingTimeUnit.Commit();
		
		// The list is reset to its start and zero length before sliding in so old rows do not
		// flash while page 0 loads.
		_friendPageableList.gameObject.transform.localPosition = new Vector3(0,LIST_FIRST_POSITION,0);
		_friendPageableList.SetListLength(0);
		float distance = CalculateHowMuchHasToMove(_sliderBottomLimit);
		_newPos = new Vector3(_popUpContainer.position.x, _popUpContainer.position.y + distance, _popUpContainer.position.z);
		_state = PopUpState.Up;
		_sliderIcon.transform.localScale = new Vector3(1,1,1);
	}
	
	void HideSlide ()
	{
		float distance = CalculateHowMuchHasToMove(_sliderTopLimit);
		_newPos = new Vector3(_popUpContainer.position.x, _popUpContainer.position.y - distance, _popUpContainer.position.z);
		_state = PopUpState.Hide;
		_sliderIcon.transform.localScale = new Vector3(1,-1,1);
	}

	float CalculateHowMuchHasToMove(GameObject limitObj)
	{
		// The distance is unsigned; ShowSlide adds it and HideSlide subtracts it, so the two
		// limits must sit where these signs move the right way.
		float distance = Vector3.Distance(limitObj.transform.position, _screenBottom);
		return distance;
	}

	Sequence MoveSequence()
	{
		SequenceParms parms = new SequenceParms();
		// Each call replaces _seq, so popup callbacks must be appended right after the
		// MoveSequence call whose tween they follow.
		_seq = new Sequence(parms);
		_seq.Append(HOTween.To(_popUpContainer, _movementTime, new TweenParms().Prop("position", _newPos).Ease(EaseType.Linear)));
		return _seq;
	}

	void SetListPosition()
	{
		//Set list position
		float posY = Mathf.Lerp(_listLeftTop.transform.position.y, _listRightBottom.transform.position.y, 0.1f);
		_listGameObject.transform.position = new Vector3(_listGameObject.transform.position.x, posY, _listGameObject.transform.position.z);
	}
	
	/// <summary>
	/// Uses the resource and animates it from a screen position to a world position.
	/// </summary>
	/// <param name='finalPosition'>
	/// Final position.
	/// </param>
	/// <param name='itemType'>
	/// Item type.
	/// </param>
	/// <param name='resourceCount'>
	/// Resource count.
	/// </param>
	/// <param name='updateResources'>
	/// If its true the ui will dinamically change the money, food or stamina when one is added
	/// </param>
	public IEnumerator UseResource(Vector3 finalPosition, ShopDataModel.ShopItemType itemType, int resourceCount, bool updateResources = true)
	{
		finalPosition = Tk2dCamera.camera.ScreenToWorldPoint(finalPosition);
		if(updateResources)
		{
			// For spending, the counters are updated before the animation; AddResource updates
			// them after, so the numbers change when the items arrive.
			UpdateResources();
		}
		switch(itemType)
		{
		case ShopDataModel.ShopItemType.Crystal:
			yield return StartCoroutine(_resourceAnimationCameraBehaviour.UseCrystalCoroutine(finalPosition, resourceCount));
			break;
		case ShopDataModel.ShopItemType.Food:
			yield return StartCoroutine(_resourceAnimationCameraBehaviour.UseFoodCoroutine(finalPosition, resourceCount));
			break;
		case ShopDataModel.ShopItemType.Stamina:
			yield return StartCoroutine(_resourceAnimationCameraBehaviour.UseStaminaCoroutine(finalPosition, resourceCount));
			break;
		}
	}

	/// <summary>
	/// Adds the resource and animates it from a world position to a screen position.
	/// </summary>
	/// <param name='initialPosition'>
	/// Initial position.
	/// </param>
	/// <param name='itemType'>
	/// Item type.
	/// </param>
	/// <param name='resourceCount'>
	/// Resource count.
	/// </param>
	/// <param name='updateResources'>
	/// If its true the ui will dinamically change the money, food or stamina when one is added
	/// </param>
	public IEnumerator AddResource(Vector3 initialPosition, ShopDataModel.ShopItemType itemType, int resourceCount, bool updateResources = true)
	{
		initialPosition = Tk2dCamera.camera.ScreenToWorldPoint(initialPosition);
		switch(itemType)
		{
		case ShopDataModel.ShopItemType.Crystal:
			yield return StartCoroutine(_resourceAnimationCameraBehaviour.AddCrystalCoroutine(initialPosition, resourceCount));
			break;
		case ShopDataModel.ShopItemType.Food:
			yield return StartCoroutine(_resourceAnimationCameraBehaviour.AddFoodCoroutine(initialPosition, resourceCount));
			break;
		case ShopDataModel.ShopItemType.Stamina:
			yield return StartCoroutine(_resourceAnimationCameraBehaviour.AddStaminaCoroutine(initialPosition, resourceCount));
			break;
		case ShopDataModel.ShopItemType.Character:
			yield return StartCoroutine(_resourceAnimationCameraBehaviour.AddCharacterCoroutine(initialPosition, resourceCount));
			break;
		}
		if(updateResources)
		{
			UpdateResources();
		}
	}

	void UpdateResources()
	{
		UpdateMoney();
		UpdateFood();
		UpdateStamina();
	}
	
	/// <summary>
	/// Destroy the object when the scene wants
	/// </summary>
	void OnDestroy()
	{
		// Clears the static instance so Instantiated reports false; coroutines already running
		// check _isDestroyed before using the object.
		if(!_isDestroyed)
		{
			_isCreated = false;
			_isDestroyed = true;
			_instance = null;
		}
	}
	#endregion
	
	#region public methods
	public void DestroyScene()
	{
		// The list and the resource animation camera are destroyed here, since DestroyScene
		// removes them together with this object.
		Destroy(_listGameObject);
		Destroy(_resourceAnimationCameraBehaviour.gameObject);
		//Do not remove this line
		Destroy(this.gameObject);
	}
	#endregion
	#region static methods
	/// <summary>
	/// The main BasicMenu instance
	/// </summary>
	public static BasicMenuController instance
	{
		get
		{
			return _instance;
		}
	}
	/// <summary>
	/// Determines whether this instance is instantiated.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is instantiated; otherwise, <c>false</c>.
	/// </returns>
	public static bool Instantiated
	{
		get
		{
			bool inst = _instance != null;
			if(!inst)
			{
				Log.Error("Trying to access to BasicMenu but it is not instantiated");
			}
			return inst;
		}
	}
	
	/// <summary>
	/// Enables or Disables the buttons colliders
	/// </summary>
	/// <param name='option'>
	/// True or false
	/// </param>
	public void EnableButtonsCollider(bool option)
	{
		
		//If tutorial is not finished
		if(!TutorialState.IsDone)
		{
			return;
		}
		
		foreach(UIButton button in _buttons)
		{
			button.gameObject.collider.enabled = option;
		}
	}
	
	#endregion
}
