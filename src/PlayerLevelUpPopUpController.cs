/*
 * Shows the player's new level and rank and a slot for each level-up reward. Start requests gifts,
 * builds the rewards, then runs the base popup start. Confirming or going back blocks input and
 * flies each stamina or food reward into the menu's resource counter one after another. It then
 * calls dismissCallback and closes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerLevelUpPopUpController : PopupController 
{
	[SerializeField]
	private Camera _camera;
	[SerializeField]
	private RewardPrefabBehaviour _rewardPrefab;
	[SerializeField]
	private Transform[] _RewardPositions;
	[SerializeField]
	private tk2dTextMesh _playerLevelText;
	[SerializeField]
	private tk2dTextMesh _rankText;
	[SerializeField]
	private GameObject _charactersObj;

	private Dictionary<string, string> _textStrings;
	/// <summary>
	/// Filled by instantiateReward and read by OkButtonCoroutine to find which rewards to animate.
	/// </summary>
	private List<RewardPrefabBehaviour> _rewardsList;
	private bool _isDestroyed;
	private Model _localModel;

	public new class Model : PopupDataModel
	{
		public Action dismissCallback;
		public List<ServerUtilities.RewardDataModel> levelUpRewards;
	}

	protected override IEnumerator Start ()
	{
		_rewardsList = new List<RewardPrefabBehaviour> ();
		_localModel = model as Model;

		UserProfileManager.instance.GetGifts();
		Configure();
		
		yield return StartCoroutine(base.Start());
	}

	public override void OnBackButton()
	{
		OkButton();
	}

	private void Configure()
	{
		_textStrings = new Dictionary<string, string>();

		_rankText.text = UserProfileManager.instance.UserProfile.playerTitle + " " + UserProfileManager.instance.UserProfile.playerRank;
		_rankText.Commit();

		_playerLevelText.text = "LVL " + UserProfileManager.instance.UserProfile.level.ToString();
		_playerLevelText.Commit();

		OnLocalize();

		int i = 0;
		foreach (ServerUtilities.RewardDataModel reward in _localModel.levelUpRewards)
		{
			// i picks the slot, so there must be no more rewards than entries in _RewardPositions,
			// or the indexing throws.
			instantiateReward(reward, i);
			i++;
		}
	}

	void OnLocalize()
	{
		
	}

	private void instantiateReward(ServerUtilities.RewardDataModel reward, int i)
	{
		RewardPrefabBehaviour g = Instantiate(_rewardPrefab) as RewardPrefabBehaviour;
		g.transform.parent = _RewardPositions[i];
		g.transform.localPosition = Vector2.zero;
		g.RewardAmount = reward.quantity;
		g.RewardType = ((GiftDataModel.GiftType)reward.type);        
		g.RewardID = reward.itemId;
		g.Init();
		_rewardsList.Add(g);
	}
	
	private void OkButton()
	{
		StartCoroutine (OkButtonCoroutine ());
	}

	private IEnumerator OkButtonCoroutine()
	{
		UIBlocker.StartBlockingInput ();
		foreach (RewardPrefabBehaviour singleReward  in _rewardsList) 
		{
			// Coffe rewards become Stamina and Food stays Food. Any other type stays None and is
			// skipped, and every reward is skipped when no BasicMenuController exists.
			ShopDataModel.ShopItemType shopItemType = ShopDataModel.ShopItemType.None;
			
			if (singleReward.RewardType == GiftDataModel.GiftType.Coffe)
				shopItemType = ShopDataModel.ShopItemType.Stamina;
			else if (singleReward.RewardType == GiftDataModel.GiftType.Food)
				shopItemType = ShopDataModel.ShopItemType.Food;
			
			if (shopItemType != ShopDataModel.ShopItemType.None && BasicMenuController.Instantiated)
				yield return StartCoroutine(BasicMenuController.instance.AddResource(_camera.WorldToScreenPoint(singleReward.RewardImage.gameObject.transform.position), shopItemType, singleReward.RewardAmount, true));
		}
		// Input stays blocked until every animation finishes, and the callback runs before the
		// popup closes.
		UIBlocker.StopBlockingInput ();
		if (_localModel.dismissCallback != null) {
			_localModel.dismissCallback();
		}
		OnCloseButton();
	}

	public override void OnCloseButton()
	{
		base.OnCloseButton();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		Destroy(_charactersObj);
				
		if (!_isDestroyed)
		{
			_isDestroyed = true;
		}	
	}
}
