/*
 * Lists every cached achievement with the user's progress. Configure seeds a default stats entry
 * for each achievement id, then asks the session for the user's stats; the callback overwrites
 * entries for known ids, counts completed ones, sorts completed achievements first and reloads the
 * scrollable list, which calls ConfigureAchievementInstance for each row index. An error response
 * dismisses the popup, and the dismiss callback is optional.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AchievementPopUpController : PopupController 
{
	[SerializeField] private GameObject _achievementListGameObject;
	[SerializeField] private ScrollableList _achievementScrollableList;
	[SerializeField] private tk2dTextMesh _achievementCount;
	[SerializeField] private UIButton _gameCenterButton;
	private List<AchievementDataModel> _achievementList;
	private Dictionary<string, ServerUtilities.achievementStats> _unlockAchievement;
	
	public class Model : PopupDataModel
	{
		public Action dismissCB;
	}
	
	protected override void Awake() 
	{
		base.Awake();

		// The count label stays empty until the server response arrives.
		_achievementCount.text = String.Empty;
		_achievementCount.Commit();
	}
	
	private Model _localModel;
	private bool _isDestroyed = false;


	protected override IEnumerator Start() 
	{
		_localModel = model as Model;
		
		Configure();
		
		base.StartCoroutine(base.Start());
		
		yield return 1;
	}

	public override void OnBackButton() 
	{ 
		OnDismissButton();
	}

	private void Configure()
	{
		_gameCenterButton.gameObject.SetActive(false);

		var achievementTotalCount = 0;
		var achievementCompleteCount = 0;

		_achievementList = new List <AchievementDataModel>();
		_unlockAchievement = new Dictionary<string, ServerUtilities.achievementStats>();

		foreach(var achievement in CacheManager.achievementDm){
			_achievementList.Add(achievement.Value);
			// Seeding every id lets the row lookups find an entry even when the server omits an
			// achievement.
			_unlockAchievement.Add(achievement.Value.id, new ServerUtilities.achievementStats(achievement.Value.id, achievement.Value.gameStatKey));
			achievementTotalCount++;
		}

		Singleton<SessionManager>.instance.ListUserAchievements(
			delegate(ServerUtilities.AchievementResponse response) {
				if(response.error != null)
				{
					OnDismissButton();
					return;
				}

				foreach ( ServerUtilities.achievementStats achievement in response.achievementsStats)
				{
					string id = achievement.key;
					
					// Stats whose key is not in the cache are ignored and not counted.
					if(_unlockAchievement.ContainsKey(id))
					{
						_unlockAchievement[id] = achievement;

						if(achievement.complete)
						{
							achievementCompleteCount++;
						}
					}
				}

				// Descending order on a bool puts true first; OrderByDescending is stable, so each
				// group keeps the cache's enumeration order.
				_achievementList = _achievementList.OrderByDescending(orderByComplete => _unlockAchievement[orderByComplete.id].complete).ToList();

				_achievementScrollableList.SetconfigureInstance(ConfigureAchievementInstance); 
				_achievementScrollableList.ReloadData(_achievementList.Count);
				
				// E.g. 4 completed out of 12 cached achievements reads "4/12".
				_achievementCount.text = achievementCompleteCount.ToString() + "/" + achievementTotalCount.ToString();
				_achievementCount.Commit();
		});
	}

	private void ConfigureAchievementInstance(Transform row, int i)
	{
		AchievementItemBehaviour achievementItem = row.GetComponent<AchievementItemBehaviour>();
		
		// i indexes the sorted list, and the data model must be set before Init, which reads it.
		achievementItem.AchievementDataModel = _achievementList[i];
		
		var isComplete = _unlockAchievement[_achievementList[i].id].complete;
		var progress = _unlockAchievement[_achievementList[i].id].progress;
		var outOf = _unlockAchievement[_achievementList[i].id].outOf;

		achievementItem.Init(isComplete, progress, outOf);
	}

	private void OnDismissButton()
	{
		// would just call OnCloseButton(), but this is what the view asked for...
		if(_localModel.dismissCB != null)
		{
			_localModel.dismissCB();
		}
		
		OnCloseButton();
	}

	private void GameCenterButtonClick()
	{
		Singleton<GameCenterManager>.instance.ShowAchievementUI();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (!_isDestroyed)
		{
			_isDestroyed = true;
			// The list object is destroyed once, guarded by _isDestroyed.
			Destroy(_achievementListGameObject);
		}
	}
}
