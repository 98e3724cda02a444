/*
 * Shows a popup for feeding a user character: it displays the food cost and the current and next
 * power, and on confirmation spends the cost and reports it through the model's callback. Start
 * reads the model, fills the labels and subscribes to the session's data-update event, which
 * fetches cost and growth for the next level again and redraws; OnDestroy unsubscribes. While the
 * tutorial is unfinished, the feed button stays disabled and the close button hidden until
 * EnableTutorialArrow enables feeding, and feeding makes no server call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class FeedPopupController : PopupController
{
	public class Model : PopupDataModel
	{
		public UserCharacter userCharacter;
		
		/// <summary>
		/// Receives the cost and the next power after a feed completes, in that order.
		/// </summary>
		public Action<int, int> callback;

		public Action dismissCallback;
	}
	
	#region Editor Fields
	[SerializeField]
	private UIButton _feedButton;
	
	[SerializeField]
	private tk2dTextMesh _currentPowerText;
	
	[SerializeField]
	private tk2dTextMesh _nextPowerText;	
	
	[SerializeField]
	private GameObject _tutorialArrow;
	#endregion
	
	//PRIVATE
	private bool _isDestroyed;
	private Model _localModel;

	protected override IEnumerator Start()
	{
		// Precondition: the popup must be opened with a FeedPopupController.Model, since the
		// as-cast gives null otherwise and Configure dereferences it.
		_localModel = model as Model;

		Configure();

		// Subscribed after the first Configure so later data updates redraw from fresh values;
		// paired with the unsubscribe in OnDestroy.
		SessionManager.DataModelUpdate += ReloadData;

		yield return StartCoroutine(base.Start());
	}
	
	public override void OnBackButton()
	{
		OnDismissButton();
	}
	
	private void Configure()
	{
		_tutorialArrow.SetActive(false);

		_feedButton.ChangeTextButton(_localModel.userCharacter.cost.ToString());

		_currentPowerText.text = _localModel.userCharacter.power.ToString();
		_currentPowerText.Commit();

		_nextPowerText.text = _localModel.userCharacter.GetNextPower().ToString();
		_nextPowerText.Commit();

		// During the tutorial the player can neither feed nor close until EnableTutorialArrow
		// turns feeding back on; the close button stays hidden.
		if(!TutorialState.IsDone)
		{
			_feedButton.Enabled(false);
			_closeButton.gameObject.SetActive(false);
		}
	}
	
	// POPUP ACTIONS

	private void ReloadData()
	{
		StartCoroutine(ReloadDataCoroutine());
	}

	private IEnumerator ReloadDataCoroutine()
	{
		// A transparent loading overlay covers the popup until both curve lookups return; the id
		// clears that exact overlay.
		var id = LoadingPopupManager.ShowLoadingPopup(0, LoadingPopupManager.LoadingType.transparent);

		bool haveCost = false;
		bool haveLevelGrowth = false;

		// Both lookups use the next level, e.g. a level 4 character gets its level 5 cost from the
		// level curve's exp and its level growth from the growth curve; each callback sets its own
		// flag.
		DataModelQueue.GetCharacterCurveValue<CharacterLevelDataModel>(_localModel.userCharacter.characterDM.keyGrowthCurve, _localModel.userCharacter.level + 1, 
		                                      (characterLevelDataModel)=> {
			                                      _localModel.userCharacter.cost = characterLevelDataModel.exp;
			                                      haveCost = true;
		});

		DataModelQueue.GetCharacterCurveValue<CharacterGrowthCurveDataModel>(_localModel.userCharacter.characterDM.keyGrowthCurve, _localModel.userCharacter.level + 1, 
		                                      (characterGrowthCurveDataModel)=> {
			                                      _localModel.userCharacter.levelGrowth = Convert.ToInt16(characterGrowthCurveDataModel.val);
			                                      haveLevelGrowth = true;
		});

		// Polls once per frame; Configure runs only after both values have been stored.
		while(!haveCost || !haveLevelGrowth)
		{
			yield return 0;
		}
		
		LoadingPopupManager.ClearLoadingPopup(id);

		Configure();
	}

	public void EnableTutorialArrow()
	{
		_feedButton.Enabled(true);
		_tutorialArrow.SetActive(true);
	}
	
	private void OnDismissButton()
	{
		if(_localModel.dismissCallback != null)
			_localModel.dismissCallback();
		
		OnCloseButton();
	}
	
	private void FeedButton()
	{
		// After the tutorial, the server Evolve call must return no error before resources are
		// spent and the callback fires; on an error the popup stays open. During the tutorial no
		// request is made.
		if(TutorialState.IsDone)
		{
			Singleton<SessionManager>.instance.Evolve(_localModel.userCharacter.id, (resp)=> {
				if (resp.error == null)
				{
					StartCoroutine(FeedButtonCoroutine());
				}
			});
		}
		else
		{
			StartCoroutine(FeedButtonCoroutine());
		}
	}

	private IEnumerator FeedButtonCoroutine()
	{
		// The resource animation starts at the icon's world position converted to screen
		// coordinates; in any other case (tutorial unfinished, or no menu instance) the tutorial
		// step is flagged finished instead.
		if(TutorialState.IsDone && BasicMenuController.Instantiated)
		{
			yield return StartCoroutine(BasicMenuController.instance.UseResource(_feedButton.viewCamera.WorldToScreenPoint(_feedButton.IconButton(1).gameObject.transform.position), ShopDataModel.ShopItemType.Food, _localModel.userCharacter.cost));
		} else {
			TutorialState.FinishStep = true;
		}
		
		// The callback runs after closing, with cost and GetNextPower read at that moment.
		OnCloseButton();

		if(_localModel.callback != null)
		{
			_localModel.callback(_localModel.userCharacter.cost, _localModel.userCharacter.GetNextPower());
		}
	}
	
	//END POPUP ACTIONS
	
	
	protected override void OnDestroy()
	{
		SessionManager.DataModelUpdate -= ReloadData;

		base.OnDestroy();
		
		if(!_isDestroyed)
		{
			_isDestroyed = true;
		}
	}
}
