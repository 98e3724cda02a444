/*
 * Runs the head-to-head challenge popup for either side of a match request. Start sets the match
 * manager to head-to-head and WaitingConfirmation, caches localized strings, then configures by
 * role: the challenger sends a request and starts waiting at once, while the challenged side waits
 * for the accept button. Waiting polls the match manager's h2h state each frame; ReadyToMatch
 * closes the popup and opens boost selection, while RequestRejected, set elsewhere or by a
 * 30-second timeout, shows a rejection text and notification. Enemy and player names and
 * thumbnails are filled in for both roles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeadToHeadChallengeController : PopupController
{
	public class Model : PopupDataModel
	{
		public string friend_id;
		
		public string friend_nickname;
		
		public H2HChallenger challenger;
		
		public Action callback;
	}

	public enum H2HChallenger
	{
		Challenger,
		Challenged
	}
	#region Editor Fields
	[SerializeField]
	private UIButton _acceptButton;
	
	[SerializeField]
	private tk2dTextMesh _descriptionText;

	[SerializeField]
	private tk2dTextMesh _titleText;

	[SerializeField]
	private Thumbnail _enemyImage;

	[SerializeField]
	private tk2dTextMesh _enemyName;
	
	[SerializeField]
	private Thumbnail _playerImage;
	
	[SerializeField]
	private tk2dTextMesh _playerName;
	#endregion

	/// <summary>
	/// Seconds each WaitForTimeOut waits before forcing the request state to RequestRejected.
	/// </summary>
	private const float REQUEST_TIMEOUT_TIME = 30.0f;

	private bool _isDestroyed;
	/// <summary>
	/// Set only by WaitForTimeOut; makes OnBattleRejected show the player-not-available text
	/// instead of the rejected text.
	/// </summary>
	private bool _isTimeOut;

	//PRIVATE
	private Model _localModel;

	private Dictionary<string,string> _textStrings;
	
	protected override IEnumerator Start()
	{
		base.Start();

		// Type and waiting state are written before configuring, so the sync loop starts from
		// WaitingConfirmation rather than a leftover ReadyToMatch or RequestRejected.
		Singleton<MatchManager>.instance.MatchVersusType = MatchManager.PVPMatchType.HeadToHead;
		Singleton<MatchManager>.instance.h2hState = MatchManager.H2HState.WaitingConfirmation;

		_localModel = model as Model;

		// A fresh dictionary each Start, since Add throws on a duplicate key and OnLocalize adds
		// every key once.
		_textStrings = new Dictionary<string, string>();

		OnLocalize();

		Configure();

		yield return 1;
	}
	
	/// <summary>
	/// Empty override, so the back button has no effect on this popup.
	/// </summary>
	public override void OnBackButton()
	{

	}

	private void OnLocalize()
	{
		_textStrings.Add("ui_body_notification", Singleton<LocalizationManager>.instance.Get("ui_body_notification"));
		_textStrings.Add("ui_title_notification", Singleton<LocalizationManager>.instance.Get("ui_title_notification"));
		_textStrings.Add("ui_body_no_stamina", Singleton<LocalizationManager>.instance.Get("ui_body_no_stamina"));
		_textStrings.Add("ui_ready", Singleton<LocalizationManager>.instance.Get("ui_ready"));
		_textStrings.Add("ui_challenging_opponent", Singleton<LocalizationManager>.instance.Get("ui_challenging_opponent"));
		_textStrings.Add("ui_waiting_opponent", Singleton<LocalizationManager>.instance.Get("ui_waiting_opponent"));
		_textStrings.Add("ui_you_been_challenge", Singleton<LocalizationManager>.instance.Get("ui_you_been_challenge"));
		_textStrings.Add("ui_challenged_description", Singleton<LocalizationManager>.instance.Get("ui_challenged_description"));
		_textStrings.Add("ui_sync", Singleton<LocalizationManager>.instance.Get("ui_sync"));
		_textStrings.Add("ui_h2hbattle_rejected", Singleton<LocalizationManager>.instance.Get("ui_h2hbattle_rejected"));
		_textStrings.Add("ui_player_not_available", Singleton<LocalizationManager>.instance.Get("ui_player_not_available"));
	}

	private void Configure()
	{
		switch(_localModel.challenger)
		{
			case H2HChallenger.Challenger:
			{
				ConfigureChallenger();
				break;
			}
			case H2HChallenger.Challenged:
			{
				ConfigureChallenged();
				break;
			}
		}

		SetEnemyData();

		SetPlayerData();
	}

	private void ConfigureChallenger()
	{
		_acceptButton.gameObject.SetActive(false);
		
		_titleText.text = _textStrings["ui_challenging_opponent"];
		_titleText.Commit();
		
		_descriptionText.text = _textStrings["ui_waiting_opponent"];
		_descriptionText.Commit();
		
		// When the request completes, the friend is registered with the match manager as an h2h
		// challenger entry carrying their id and nickname.
		Singleton<SessionManager>.instance.HeadToHeadRequest(_localModel.friend_id, ()=>{
			var payload = new MatchRequestPayload();
			payload.playerFromId = _localModel.friend_id;
			payload.playerFromNickName = _localModel.friend_nickname;
			Singleton<MatchManager>.instance.AddH2HChallenger(payload);
		});

		// Sync polling and the timeout run side by side; whichever first sees ReadyToMatch or sets
		// RequestRejected decides the outcome.
		StartCoroutine(WaitForSyncCoroutine());
		StartCoroutine(WaitForTimeOut());
	}

	private void ConfigureChallenged()
	{
		_titleText.text = _textStrings["ui_you_been_challenge"];
		_titleText.Commit();
		
		_descriptionText.text = _textStrings["ui_challenged_description"];
		_descriptionText.Commit();
	}

	public void SetEnemyData()
	{
		try
		{
			_enemyName.text = _localModel.friend_nickname;
			_enemyName.Commit();
				
			// The enemy thumbnail URL is the server base plus "/user/", the friend id and
			// "/thumb". Errors thrown while setting the name or starting the load are logged, not
			// propagated, so Configure still reaches SetPlayerData.
			StartCoroutine(_enemyImage.ChangeImageCoroutine( AppConfig.Server + "/user/" + _localModel.friend_id + "/thumb" ));
		}
		catch(Exception e)
		{
			Debug.LogError("HeadToHeadChallengeController. Set enemy information Exception: "+ e.ToString());
		}
	}

	public void SetPlayerData()
	{
		try
		{
			_playerName.text = Singleton<UserProfileManager>.instance.UserProfile.nickname;
			_playerName.Commit();

			StartCoroutine(_playerImage.ChangeImageCoroutine(Singleton<UserProfileManager>.instance.UserProfile.thumbnail));
		}
		catch(Exception e)
		{
			Debug.LogError("HeadToHeadChallengeController. Set player information Exception: "+ e.ToString());
		}
	}
	
	private void OnDismissButton()
	{
		if(_localModel.callback != null)
			_localModel.callback();
		
		// The match manager is told this friend's request is dismissed before the popup closes.
		Singleton<MatchManager>.instance.DismissH2HCallback(_localModel.friend_id);
		OnCloseButton();
	}
	
	private void OnAcceptChallengeRequestButton()
	{
		// An error reply treats the challenge as invalid; otherwise the accept button is disabled
		// and hidden, the text switches to syncing, and the same sync-and-timeout pair as the
		// challenger side starts.
		Singleton<SessionManager>.instance.SentH2HAccept(_localModel.friend_id, (resp) => 
		{
			if(resp.error != null)
			{
				InvalidHeadToHead();
				return;
			}
			
			_acceptButton.collider.enabled = false;
			Extensions.EnableRenderRecursively(_acceptButton.gameObject, false);
			
			_descriptionText.text = _textStrings["ui_sync"];
  			_descriptionText.Commit();
			
			StartCoroutine(WaitForSyncCoroutine());
			StartCoroutine(WaitForTimeOut());
  		});
	}

	private IEnumerator WaitForSyncCoroutine()
	{
		// Checked every frame: RequestRejected ends the wait through the rejection path,
		// ReadyToMatch leaves the loop for the battle.
		while(Singleton<MatchManager>.instance.h2hState != MatchManager.H2HState.ReadyToMatch)
		{
			if(Singleton<MatchManager>.instance.h2hState == MatchManager.H2HState.RequestRejected)
			{
				OnBattleRejected();
				yield break;
			}
			yield return 0;
		};

		yield return StartCoroutine(GoToTheBattleCoroutine());
	}

	private IEnumerator GoToTheBattleCoroutine()
	{
		// After 1.5 s the boost selection popup is stored in OnUICloseReady rather than shown
		// directly, then the popup closes; its dismiss callback notifies the map and clears the
		// h2h callback with null.
		yield return new WaitForSeconds(1.5f);
		OnUICloseReady = ()=> {
			Singleton<MatchManager>.instance.MatchVersusType = MatchManager.PVPMatchType.HeadToHead;
			PopupManager.ShowPopup(PopupDataModel.SelectBoost(Singleton<ToolManager>.instance.MapSearchOpponent, () => {
				Singleton<ToolManager>.instance.MapDismissPopUpCallback();
				Singleton<MatchManager>.instance.DismissH2HCallback(null);
			}), SceneTransitionManager.Scene.SelectBoostPopupScene, true, true);
		};
		
		OnCloseButton();
	}

	private IEnumerator WaitForTimeOut()
	{
		yield return new WaitForSeconds(REQUEST_TIMEOUT_TIME);

		// Skipped when the popup is destroyed or fading, so a timeout while closing leaves the
		// match state untouched.
		if( !_isDestroyed && !isFadeAnimationRunning )
		{
			_isTimeOut = true;
			Singleton<MatchManager>.instance.h2hState = MatchManager.H2HState.RequestRejected;
		}
	}

	private void OnBattleRejected()
	{
		InvalidHeadToHead();

		// Distinguishes a 30-second timeout (player not available) from a rejection by the other
		// player.
		if(_isTimeOut)
		{
			_descriptionText.text = _textStrings["ui_player_not_available"];
		}
		else
		{
			_descriptionText.text = _textStrings["ui_h2hbattle_rejected"];
		}

		_descriptionText.Commit();
	}

	private void InvalidHeadToHead()
	{
		// The notification's callback sets OnUICloseReady to offer challenging the same friend
		// again.
		Singleton<H2HManager>.instance.ShowH2HRejectedPopUpNotification(()=> { 
			OnUICloseReady = ()=>
			{
				Singleton<H2HManager>.instance.ShowH2HToChallengeOpponent(_localModel.friend_id, _localModel.friend_nickname);
			}; 
		});
	}

	public override void OnCloseButton()
	{
		base.OnCloseButton();
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if(!_isDestroyed)
		{
			_isDestroyed = true;
		}
	}
}
