using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Result popup of a boss level: won or lost, the battle score and food, and after a win one star
/// per score threshold reached. After a win the player may play again or go back to the map. After a loss
/// the boss's instructions show, and the player may also buy more time from the boss shop and
/// play on (buyMoreTimeCB).
/// </summary>
public class BossResultsPopupController : PopupController
{
	public enum Result
	{
		Win,
		Lose
	}

	private static string[] _starSounds = new string[] { ResourcesPath.SfxOneStarWinBoss, ResourcesPath.SfxTwoStarWinBoss, ResourcesPath.SfxThreeStarWinBoss };

	[SerializeField]
	private GameObject _winHeader;

	[SerializeField]
	private GameObject _loseHeader;

	[SerializeField]
	private UIScore _score;

	[SerializeField]
	private UIScore _food;

	[SerializeField]
	private List<GameObject> _stars;

	[SerializeField]
	private tk2dTextMesh _instructions;

	[SerializeField]
	private GameObject _buyMoreTimeButton;

	[SerializeField]
	private tk2dTextMesh _buyMoreTimePrice;

	private Model _localModel;

	private int _starsCount;

	protected override IEnumerator Start()
	{
		_localModel = model as Model;
		Configure();
		yield return StartCoroutine(base.Start());
	}

	private void Configure()
	{
		bool win = _localModel.result == Result.Win;
		_winHeader.SetActive(win);
		_loseHeader.SetActive(!win);
		_score.SetScore(_localModel.score);
		_food.SetScore(_localModel.food);

		_starsCount = 0;
		foreach (int threshold in _localModel.thresholds)
		{
			if (win && _localModel.score >= threshold)
			{
				_starsCount++;
			}
		}
		for (int i = 0; i < _stars.Count; i++)
		{
			_stars[i].SetActive(i < _starsCount);
		}
		if (win && _starsCount > 0)
		{
			AudioClip clip = (AudioClip)Resources.Load(_starSounds[_starsCount - 1], typeof(AudioClip));
			Singleton<AudioManager>.instance.PlaySfx(clip);
		}

		_instructions.gameObject.SetActive(!win);
		_instructions.text = Singleton<LocalizationManager>.instance.Get(_localModel.bossInstructionsKey);
		_instructions.Commit();
		_buyMoreTimeButton.SetActive(!win);
		_buyMoreTimePrice.text = GetBuyMoreTimePrice().ToString();
		_buyMoreTimePrice.Commit();
	}

	/// <summary>
	/// The boss shop entry of this kind of boss prices each purchase in a match one increment
	/// above the last.
	/// </summary>
	private int GetBuyMoreTimePrice()
	{
		BossShopDataModel bossShop = CacheManager.bossShopDm[((int)_localModel.typeOfBoss).ToString()];
		return bossShop.priceBase + bossShop.priceIncrement * Singleton<MatchManager>.instance.BossExtraTimeCount;
	}

	private void OnRematchButton()
	{
		OnUICloseReady = _localModel.rematchCB;
		OnCloseButton();
	}

	private void OnMapButton()
	{
		OnCloseButton();
		SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene);
	}

	private void OnBuyMoreTimeButton()
	{
		BossShopDataModel bossShop = CacheManager.bossShopDm[((int)_localModel.typeOfBoss).ToString()];
		IAPManager.PurchaseItem(GetBuyMoreTimePrice(), bossShop.id, Convert.ToInt32(bossShop.id), bossShop.paymentType, delegate
		{
			PopupManager.ShowPopup(PopupDataModel.CancelOk(Singleton<LocalizationManager>.instance.Get("ui_title_notification"), Singleton<LocalizationManager>.instance.Get("ui_body_not_enough_resources"), delegate
			{
				PopupDataModel.ShowCurrencyPopup(ShopDataModel.ConvertFromCurrencyType(bossShop.paymentType));
			}));
		}, delegate(IAPManager.Result result, string characterID, string instanceID)
		{
			if (result == IAPManager.Result.Success)
			{
				OnUICloseReady = _localModel.buyMoreTimeCB;
				OnCloseButton();
			}
		});
	}

	public class Model : PopupDataModel
	{
		public Result result;

		public int score;

		public int food;

		public MatchManager.MatchPuzzleType typeOfBoss;

		public string levelId;

		public List<int> thresholds;

		public Action rematchCB;

		public Action buyMoreTimeCB;

		public string bossInstructionsKey;
	}
}
