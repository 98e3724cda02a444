/*
 * Runs the popup shown before a boss level. On start it begins a new match and fills a boost list
 * from the cached boost table. It shows the boss's name and animation, the level number, the
 * target score and the stars earned, and requests the level's friend ranking. A ranking request
 * that fails with an error is retried every five seconds, and any pending one is cancelled in
 * OnDestroy. The play button makes the same stamina, food and purchase checks as the versus popup,
 * then has the server check stamina before the puzzle scene is pushed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static ServerUtilities;
using UnityEngine;

public class SelectBossBoostPopUpController : PopupController
{
	public class Model : PopupDataModel
	{
		public Action callback;
		public Action dismissCallback;
	}

	[SerializeField]	private Camera				_camera;
	[SerializeField]	private UIButton 			_playButton;
	[SerializeField]	private ScrollableList 		_boostList;
	[SerializeField]	private Camera				_listCamera;
	[SerializeField]	private GameObject			_listGameObject;
	[SerializeField]	private tk2dTextMesh _bossName;
	[SerializeField]	private tk2dTextMesh _bossLevel;
	[SerializeField]	private UIScore _scoreTarget;
	[SerializeField]	private tk2dSpriteAnimator _bossAnim;
	[SerializeField]	private GameObject[] _starImage;
	//FOR RANKING
	[SerializeField]	private ScrollableList 		_itemScrollableList;
	[SerializeField]	private GameObject 			_rankListGameObject;
	private bool									_isDestroyed = false;
	private Model 									_localModel;
	private List<BoostItemDataModel> 				_itemBoostList;
	private List<FriendDataModel> 					_itemList;
	private MatchManager.MatchPuzzleType				_boss;
	private GameLevelDataModel.BossType				_bossType;
	private Dictionary<string, string> 				_textStrings;

	protected override IEnumerator Start()
	{
		Singleton<TouchKitManager>.instance.TouchEnabled = false;
		Singleton<MatchManager>.instance.StartNewMatch();
		// Read from the cached level data, so the selected level must exist there. It is set
		// before GetSetBossInfo reads it.
		_bossType = CacheManager.gameLevelDM[Singleton<MatchManager>.instance.SelectedLevelID].bossType;
		_localModel = model as Model;
		
		_itemBoostList = new List<BoostItemDataModel>();
		// GetSetBossInfo does all its work before its first yield, so the boss display is already
		// set when this call returns.
		StartCoroutine(GetSetBossInfo());
		foreach(BoostItemDataModel bidm in CacheManager.boostItemDM.Values)
		{
			_itemBoostList.Add(bidm);
		}
		
		_textStrings = new Dictionary<string, string>();
		OnLocalize();
		Configure();
		// Must exist before the ranking callback appends to it.
		_itemList = new List<FriendDataModel>();
		StartCoroutine(RequestRanking(0.0f));
		yield return StartCoroutine(base.Start());
	}

	public override void OnBackButton()
	{
		OnDismissButton();
	}	
	
	/// <summary>
	/// A timeToStart of 0 requests at once, and retries pass 5 seconds. _isDestroyed is checked
	/// both before the request and inside its callback, so a late response never touches a
	/// torn-down popup.
	/// </summary>
	private IEnumerator RequestRanking(float timeToStart)
	{
		if(timeToStart > 0)
		{
			yield return new WaitForSeconds(timeToStart);
		}
		if(_isDestroyed)
		{
			yield break;
		}

		Singleton<SessionManager>.instance.GetResumedRank(Singleton<MatchManager>.instance.SelectedLevelID,
		                                                  delegate(FriendResponse resp) {
			if(_isDestroyed)
			{
				return;
			}

			// Each error schedules another attempt in 5 seconds, with no cap on the number of
			// retries.
			if(resp.error != null)
			{
				StartCoroutine(RequestRanking(5.0f));
				return;
			}
			
			// A response without friends logs an error, but the rank list is still rebuilt from
			// the entries already collected.
			if(resp == null || resp.friends == null || resp.friends.Values == null)
			{
				Debug.LogError("Bad friend response " + resp);
			}
			else
			{
				foreach(FriendDataModel friend in resp.friends.Values)
				{
					_itemList.Add(friend);
				}
			}
			ConfigureRank();
		});
		
	}

	private void OnLocalize()
	{
		_textStrings.Add("ui_boss_time", Singleton<LocalizationManager>.instance.Get("ui_boss_time"));
		_textStrings.Add("ui_body_notification", Singleton<LocalizationManager>.instance.Get("ui_body_notification"));
		_textStrings.Add("ui_title_notification", Singleton<LocalizationManager>.instance.Get("ui_title_notification"));
		_textStrings.Add("ui_body_no_stamina", Singleton<LocalizationManager>.instance.Get("ui_body_no_stamina"));
	}
	
	private void Configure()
	{
		// Without a boost list the level, score and star setup is skipped as well.
		if(_boostList == null) return;
		_boostList.SetconfigureInstance(ConfigureBoostInstance);
		_boostList.ReloadData(_itemBoostList.Count);
				
		GameLevelHistory glh = Singleton<UserProfileManager>.instance.UserProfile.mapHistory[Singleton<MatchManager>.instance.SelectedMapID].gameLevelHistory[Singleton<MatchManager>.instance.SelectedLevelID];

		_bossLevel.text = glh.gameLevelDM.gameLevelNo.ToString();
		_bossLevel.Commit();

		// The target is the first score threshold of the puzzle level linked by id. The lookup
		// throws if that puzzle level is missing.
		_scoreTarget.SetScore(CacheManager.puzzleLevelDM[glh.gameLevelDM.puzzleLevelId.ToString()].scoreThreshold_1);
		// Clamped to 0 through 3, so a score of 5 shows three stars and -1 shows none.
		SetStars(Mathf.Clamp(glh.score, 0, 3));
	}
	
	private void ConfigureRank()
	{
		if(_itemScrollableList == null) return;
		_itemScrollableList.SetconfigureInstance(ConfigureRankInstance);
		_itemScrollableList.ReloadData(_itemList.Count);
		_itemScrollableList.GotoTop();
	}

	/// <summary>
	/// Only switches stars on; stars past num keep their current state. num must not exceed the
	/// length of _starImage.
	/// </summary>
	private void SetStars(int num)
	{
		if(num > 0)
		{
			for(int i = 0; i < num; i++)
			{
				_starImage[i].SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Maps the level's boss type to a puzzle type, a name and an idle animation. Any other boss
	/// type leaves the name and animation as they are.
	/// </summary>
	private IEnumerator GetSetBossInfo()
	{
		switch(_bossType)
		{
			case GameLevelDataModel.BossType.BossNormal:
			{
				_boss = MatchManager.MatchPuzzleType.BossType0;
				_bossName.text = Singleton<LocalizationManager>.instance.Get("ui_boss_time");
				_bossName.Commit();
				Debug.LogWarning(_boss + "_Normal");
				_bossAnim.Play(_boss.ToString()+"_Normal");
				break;
			}
			case GameLevelDataModel.BossType.BossFlood:
			{
				_boss = MatchManager.MatchPuzzleType.BossType2;
				// Takes the name from the flood boss entry whose level id matches the selected
				// level. If several match, the last one enumerated wins; if none match, the text
				// keeps its value.
				foreach(string key in CacheManager.bossFloodDM.Keys)
				{
					if(CacheManager.bossFloodDM[key].gameLevelId.ToString() == Singleton<MatchManager>.instance.SelectedLevelID)
					{
						_bossName.text = CacheManager.bossFloodDM[key].name;
					}
				}
				_bossName.Commit();
				Debug.LogWarning(_boss + "_Normal");
				_bossAnim.Play(_boss.ToString()+"_Normal");
				break;
			}
			case GameLevelDataModel.BossType.BossWord:
			{
				_boss = MatchManager.MatchPuzzleType.WordBoss;
				_bossName.text = "WORD BOSS";
				_bossName.Commit();
				Debug.LogWarning("BossType4_Normal");
				_bossAnim.Play("BossType4_Normal");
				break;
			}
		}
		yield return 1;
	}

	/// <summary>
	/// Affordability here ignores the tutorial, but preselection still requires the tutorial to be
	/// done.
	/// </summary>
	private void ConfigureBoostInstance(Transform row, int i)
	{
		BoostItemBehaviour fibb = row.GetComponent<BoostItemBehaviour>();
		
		fibb.viewCamera 				= _listCamera;
		fibb.ItemId 					= _itemBoostList[i].id;
		fibb.ItemName 					= _itemBoostList[i].name;
		fibb.ItemDescription 			= _itemBoostList[i].description;
		fibb.ItemType					= (Boost.BoostType) int.Parse(_itemBoostList[i].id);
		
		bool enoughCurrency = (IAPManager.HaveEnoughCurrency(_itemBoostList[i].price, PurchaseCurrency.Food));
		bool isSelected = (TutorialState.IsDone && enoughCurrency ? Singleton<MatchManager>.instance.IsBoostSelected(_itemBoostList[i].id) : false);

		fibb.Init(_itemBoostList[i].price, enoughCurrency, isSelected);
	}
	
	/// <summary>
	/// Fills one rank row from the friend at index i, using the ranking list's own camera.
	/// </summary>
	private void ConfigureRankInstance(Transform row, int i)
	{
		RankItemBehaviour fibb = row.GetComponent<RankItemBehaviour>();
		fibb.viewCamera = _itemScrollableList.camera;

		fibb.Name 			= _itemList[i].nickname;
		fibb.ID	   			= _itemList[i].id;
		fibb.Score			= _itemList[i].score;
		fibb.Rank			= _itemList[i].rank;
		fibb.Init();
	}

	private void OnDismissButton()
	{
		if(_localModel.dismissCallback != null)
		{
			_localModel.dismissCallback();
		}
		OnCloseButton();
	}

	/// <summary>
	/// Makes the same checks as the versus popup. In the food branch both lists lose their
	/// colliders while the notice is open, and the notice's second callback turns them back on.
	/// </summary>
	private void LetsButton()
	{
		List<string> ids = Singleton<MatchManager>.instance.GetIdsOfCurrentBoostItems();
		
		int price = 0;
		foreach(string id in ids)
		{
			price += CacheManager.boostItemDM[id].price;
		}

		if(Singleton<UserProfileManager>.instance.UserProfile.localStaminaCount == 0)
		{
			PopupManager.ShowPopup(PopupDataModel.CancelOk(Singleton<LocalizationManager>.instance.Get("ui_title_notification"), Singleton<LocalizationManager>.instance.Get("ui_body_no_stamina"),
			                                               delegate() {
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
			_boostList.EnableColliders(false);
			_itemScrollableList.EnableColliders(false);
			PopupManager.ShowPopup(PopupDataModel.CancelOk(_textStrings["ui_title_notification"], _textStrings["ui_body_notification"], 
			                                               delegate() { 
				OnUICloseReady = delegate() { PopupDataModel.ShowCurrencyPopup(ShopDataModel.ShopItemType.Food, delegate() { ReOpenInNormalPvpFlow(); }, delegate() { ReOpenInNormalPvpFlow(); }); };
				OnCloseButton();
			}, delegate() {
				_boostList.EnableColliders(true);
				_itemScrollableList.EnableColliders(true);
			}));
		}
		else if(ids.Count > 0)
		{
			Singleton<SessionManager>.instance.BuySingleBooster(ids, delegate(ServerUtilities.BaseResponse resp) {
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
	/// Sends the selected level id parsed as an int, so it must be numeric. On a server error
	/// nothing else happens.
	/// </summary>
	private void LetsButtonCallback()
	{
		string levelID = Singleton<MatchManager>.instance.SelectedLevelID;
		Singleton<SessionManager>.instance.CheckStaminaBeforeBoss(int.Parse(levelID),
		                                                          delegate(BaseResponse resp) {
			if(resp.error != null)
			{
				return;
			}
			
			StartCoroutine(LetsButtonCallbackCoroutine());
		});
	}
	
	/// <summary>
	/// Plays the stamina animation from the play button's icon, then closes the popup and pushes
	/// the puzzle scene. No model callback runs here.
	/// </summary>
	private IEnumerator LetsButtonCallbackCoroutine()
	{
		if(BasicMenuController.Instantiated)
		{
			yield return StartCoroutine(BasicMenuController.instance.UseResource(_camera.WorldToScreenPoint(_playButton.IconButton(2).gameObject.transform.position), ShopDataModel.ShopItemType.Stamina, 1, true));
		}
		
		OnCloseButton();
		SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.PuzzleGameScene, null, false);
	}
	

	private void ReOpenInNormalPvpFlow()
	{
		Singleton<ToolManager>.instance.MapOpenLevel();
	}
	
	/// <summary>
	/// Cancels any pending rank request on every call, before the guard. The list objects are
	/// destroyed and touch is restored only once.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Singleton<SessionManager>.instance.CancelRankRequest();
		if(!_isDestroyed)
		{
			if(_listGameObject != null)
			{
				Destroy(_listGameObject);
			}
			if(_rankListGameObject != null)
			{
				Destroy(_rankListGameObject);
			}
			Singleton<TouchKitManager>.instance.TouchEnabled = true;
			_isDestroyed = true;
		}
	}
}
