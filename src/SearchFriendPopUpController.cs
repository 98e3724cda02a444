/*
 * Runs the find-friends popup. On start it loads localized strings and decides between the
 * invite-and-reward view and the login-prompt view, using the stored Facebook token and the user's
 * registration state; it then fills a reward bar from the server friend count and the social
 * achievements. The search button slides the components sideways and switches to list mode, and
 * the back button slides them back and empties the list. Finished input of at least three
 * characters resets the pageable list, whose pagination callback fetches pages of 30 results and
 * appends them to _searchList. _isInMain and _isInTransition steer the hardware back button, and
 * _isDestroyed makes late server callbacks return early.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Holoville.HOTween;
using MobageTools;
using static ServerUtilities;
using UnityEngine;

public class SearchFriendPopUpController : PopupController
{
	#region constants
	/// <summary>
	/// Duration in seconds of every slide tween in this popup.
	/// </summary>
	private const float COMPONENT_TRANSITION_TIME = 0.3F;
	/// <summary>
	/// Used both as the X position of the main layout and as the insert time 0 in the HOTween
	/// sequences.
	/// </summary>
	private const int COMPONENT_CENTER_POSITION = 0;
	private const int COMPONENT_LEFT_POSITION = 600;
	/// <summary>
	/// X the search components move to while the search list is shown.
	/// </summary>
	private const int COMPONENT_RIGTH_POSITION = -600;

	private const int LIST_CAMERA_CENTER_POSITION = 0;
	private const int LIST_CAMERA_LEFT_POSITION = 600;
	private const int LIST_CAMERA_RIGTH_POSITION = -600;

	/// <summary>
	/// Compared with the query string's Length, so it counts characters: "ab" is refused and "abc"
	/// is searched.
	/// </summary>
	private const int MIN_WORDS_TO_FIND = 3;
	private const int MAX_WORDS_TO_SEARCH = 19;

	/// <summary>
	/// Page size passed to SearchForFriends on each pagination request.
	/// </summary>
	private const int SEARCH_LIST_PAGE_LIMIT = 30;
	/// <summary>
	/// Local Y the list is moved back to whenever a new search starts.
	/// </summary>
	private const int LIST_SEARCH_INITIAL_POSITION = -200;
	private const int LIST_FB_SEARCH_INITIAL_POSITION = -245;
	#endregion

	#region components
	[SerializeField]
	private UIButton _inviteFacebookButton = null;

	[SerializeField]
	private UIButton _searchFriendButton = null;

	[SerializeField]
	private tk2dTextMesh _facebookButtonText = null;

	[SerializeField]
	private FacebookRewardBehaviour[] _facebookRewards = null;

	[SerializeField]
	private UIBar	_facebookRewardBar = null;

	[SerializeField]
	private tk2dTextMesh _facebookRewardText = null;

	[SerializeField]
	private GameObject _searchComponents = null;

	[SerializeField]
	private UIButton _backButton = null;

	[SerializeField]
	private GameObject _searchGameObject = null;

	[SerializeField]
	private GameObject _listSearchGameObject = null;

	[SerializeField]
	private PageableScrollableList _searchScrollableList = null;

	[SerializeField]
	private GameObject _listSearchArrow = null;

	[SerializeField]
	private GameObject _loggedInFbUI = null;

	[SerializeField]
	private GameObject _notLoggedInFbUI = null;

	[SerializeField]
	private tk2dTextMesh _emptyResultText = null;

	[SerializeField]
	private tk2dUITextInput _textInput = null;

	[SerializeField]
	private GameObject	SearchLayer = null;

	/// <summary>
	/// Set only after base.Start has finished, so Update ignores keyboard input until then.
	/// </summary>
	private	bool _isStart = false;
	#endregion

	/// <summary>
	/// Checked by every coroutine and server callback, so work that finishes after destruction
	/// touches no destroyed objects.
	/// </summary>
	private bool						_isDestroyed;
	
	private Model						_localModel;

	/// <summary>
	/// True while the main panel is shown; OnBackButton uses it to choose between closing the popup
	/// and sliding back from the list.
	/// </summary>
	private bool						_isInMain = true;
	/// <summary>
	/// True during the slide into the list; OnBackButton returns early while it is set.
	/// </summary>
	private bool						_isInTransition = false;
	/// <summary>
	/// The query sent to the server, copied from the text input while it stays within
	/// maxCharacterLength.
	/// </summary>
	private string						_textInputString = string.Empty;

	/// <summary>
	/// Accumulated results of every page of the current search; row index i of the list maps to
	/// element i.
	/// </summary>
	private List<FriendDataModel>							_searchList;
	/// <summary>
	/// Filled once by onLocalize; lookups of keys it did not add throw KeyNotFoundException.
	/// </summary>
	private Dictionary<string, string>						_textStrings;

	public enum ListSelected
	{
		None,
		GameSearch,
		FacebookSearch
	}

	private ListSelected		_listSelected;

	private int loadingId;
	/// <summary>
	/// True when a non-empty Facebook access token existed at Start; it is not refreshed
	/// afterwards.
	/// </summary>
	private bool _iSLoggedInFb = false;

	private bool _isLoggingToFb = false;

	#region Mono Behaviour

	protected override void Awake()
	{
		// The back button starts hidden; configure later shows it again, but transparent and
		// disabled until the list view is entered.
		_backButton.gameObject.SetActive(false);

		_searchScrollableList.EnableColliders(false);
		_listSearchArrow.SetActive(false);

		base.Awake();
	}
	
	protected override IEnumerator Start()
	{
		// model is cast to this class's nested Model; with any other type _localModel is null, and
		// dismiss and the character popup then fail.
		_localModel = model as Model;//Se recibe desde el controlador de la escena

		_searchList 		= new List<FriendDataModel>();
		
		_iSLoggedInFb = !string.IsNullOrEmpty(SocialApiAdapter.instance.GetFacebookAccessToken());
		_textStrings = new Dictionary<string, string>();
		
		// Must run before configure, which reads _textStrings for button labels.
		onLocalize();
		configure();
		
		yield return StartCoroutine(base.Start());

		_isStart = true;

		yield return 1;
	}

	protected override void Update()
	{
		if(_isStart)
		{
			updateTextInputDevice();

			base.Update();
		}
	}

	/// <summary>
	/// The back key does nothing while the slide is running; from the main panel it dismisses the
	/// popup, and from the list it slides back.
	/// </summary>
	public override void OnBackButton ()
	{
		if(_isInTransition)
		{
			return;
		}

		if(_isInMain)
		{
			OnDismissButton();
		}
		else
		{
			BackButton();	
		}

	}

	#endregion

	/// <summary>
	/// Dictionary.Add throws on a repeated key, so this runs only once, on the fresh dictionary
	/// created in Start.
	/// </summary>
	private void onLocalize()
	{
		_textStrings.Add("ui_facebook_login",LocalizationManager.instance.Get("ui_facebook_login"));
		_textStrings.Add("ui_facebook_cancel",LocalizationManager.instance.Get("ui_facebook_cancel"));
		_textStrings.Add("ui_facebook_error",LocalizationManager.instance.Get("ui_facebook_error"));
		_textStrings.Add("ui_facebook_denied",LocalizationManager.instance.Get("ui_facebook_denied"));
		_textStrings.Add("ui_facebook_fail",LocalizationManager.instance.Get("ui_facebook_fail"));
		_textStrings.Add("ui_facebook_success",LocalizationManager.instance.Get("ui_facebook_success"));
		_textStrings.Add("ui_friends_maximum",LocalizationManager.instance.Get("ui_friends_maximum"));
		_textStrings.Add("ui_friends_select",LocalizationManager.instance.Get("ui_friends_select"));
		_textStrings.Add("ui_friends_request_title",LocalizationManager.instance.Get("ui_friends_request_title"));
		_textStrings.Add("ui_friends_request_body",LocalizationManager.instance.Get("ui_friends_request_body"));
		_textStrings.Add("ui_settings_notifications",LocalizationManager.instance.Get("ui_settings_notifications"));
		_textStrings.Add("ui_title_notification",LocalizationManager.instance.Get("ui_title_notification"));
		_textStrings.Add("ui_search_friend_min_word_to_search",LocalizationManager.instance.Get("ui_search_friend_min_word_to_search"));
		_textStrings.Add("ui_login",LocalizationManager.instance.Get("ui_login"));
		_textStrings.Add("ui_invite",LocalizationManager.instance.Get("ui_invite"));
	}

	#region Configure
	/// <summary>
	/// Registers the row, loading-row and pagination callbacks on the list before any data is
	/// loaded, then builds the Facebook-related part of the panel.
	/// </summary>
	private void configure()
	{
		_backButton.gameObject.SetActive(true);
		_backButton.Alpha = 0;
		_backButton.enabled = false;

		_searchScrollableList.SetconfigureInstance(ConfigureSearchInstance);
		_searchScrollableList.SetPaginationCallback(CallbackPaginationSearchList);
		_searchScrollableList.SetconfigureLoadingInstance(ConfigureLoadingSearchInstance);
		
		if(_iSLoggedInFb)
		{
			StartCoroutine(InitFacebookUI());
		}
		else
		{
			InitPromoteFbUI();
		}
	}

	private IEnumerator InitFacebookUI()
	{
		_notLoggedInFbUI.SetChildrenActiveRecursively(false);
		_loggedInFbUI.SetChildrenActiveRecursively(true);
		
		_facebookButtonText.text = _textStrings["ui_invite"];
		_facebookButtonText.Commit();

		yield return StartCoroutine(ConfigureInvitePromotion(0));
	}

	/// <summary>
	/// A registered user without a token gets the reward panel with the invite button hidden and
	/// the search button raised 60 units into its place; anyone else gets the login view.
	/// </summary>
	private void	InitPromoteFbUI()
	{
		if(MobageHelper.Instance.IsRegisteredUser())
		{
			_notLoggedInFbUI.SetChildrenActiveRecursively(false);
			_loggedInFbUI.SetChildrenActiveRecursively(true);
			
			_inviteFacebookButton.gameObject.SetChildrenActiveRecursively(false);
			_searchFriendButton.transform.AddLocalPosition(new Vector3(0, 60, 0));

			StartCoroutine(ConfigureInvitePromotion(0));
		}
		else
		{
			_notLoggedInFbUI.SetChildrenActiveRecursively(true);
			_loggedInFbUI.SetChildrenActiveRecursively(false);
			
			_facebookButtonText.text = _textStrings["ui_login"];
			_facebookButtonText.Commit();
		}
	}

	/// <summary>
	/// Waits for the server's TOTAL_FRIENDS value, then gives each gift-backed social achievement a
	/// reward slot whose threshold is its comparison + 1, in character-load callback order. The bar
	/// target is the first threshold above the friend count, found by walking the thresholds with
	/// lowerLimit as the previous one. For example, comparisons 4 and 9 give thresholds 5 and 10: a
	/// count of 7 gives a bar of 7/10, and a count of 12 matches no threshold, so it is clamped to
	/// 10/10.
	/// </summary>
	private IEnumerator ConfigureInvitePromotion(float timeToStart)
	{
		if(timeToStart > 0)
		{
			yield return new WaitForSeconds(timeToStart);
		}

		if(_isDestroyed)
		{
			yield break;
		}

		// These locals are captured by the callbacks below, which update them while the coroutine
		// polls.
		int processReady	= 0;
		int processCount	= 0;
		
		bool serverRequestReady	= false;
		bool serverRequestFailed = false;
		
		int currentValue	= 0;
		int totalBarValue	= 0;
		int count 			= 0;
		
		List<int> inviteCountList = new List<int>();
		int lowerLimit		= 0;

		// On a failed request the callback starts a fresh run with a 5-second delay, and this run
		// stops at serverRequestFailed.
		SessionManager.instance.GetUserStat(StatType.TOTAL_FRIENDS, resp =>
		                                    {
												serverRequestReady = true;

												if(_isDestroyed)
												{
													return;
												}

												if(resp.error != null)
												{
													serverRequestFailed = true;
													this.StartCoroutine(ConfigureInvitePromotion(5));
												}
												else
												{
													// A null value counts as zero friends; a non-numeric
													// value makes Convert.ToInt32 throw FormatException.
													currentValue = resp.value != null ? Convert.ToInt32(resp.value.ToString()) : 0;
												}
											});
		// Polls once per frame until the stat callback has run, whether or not it succeeded.
		while(!serverRequestReady)
		{
			yield return 0;
		}

		if(serverRequestFailed)
		{
			yield break;
		}
		
		foreach(AchievementDataModel achievement in CacheManager.achievementDm.Values)
		{
			if(achievement.type == AchievementDataModel.achievementType.Social)
			{
				// comparison + 1 is used as the friend count that completes the achievement.
				inviteCountList.Add(Convert.ToInt32(achievement.comparison) + 1);
				
				GiftDataModel gift 	= CacheManager.giftDm.ContainsKey(achievement.giftId) ? CacheManager.giftDm[achievement.giftId] : null;
				
				if(gift != null)
				{
					processCount++;
					
					// The callback increments processReady even when the character is null, so the
					// wait loop below still ends.
					DataModelQueue.GetSingle<CharacterDataModel>(gift.objectId, delegate(CharacterDataModel character)
					{
						if(character != null)
						{
							// count indexes _facebookRewards, so there must be at least as many
							// reward behaviours as gift-backed social achievements.
							StartCoroutine(_facebookRewards[count].Init(character, inviteCountList[count], currentValue, OpenCharacterPopup, "FriendComponent"));
							
							if(currentValue >= lowerLimit && currentValue < inviteCountList[count])
							{
								totalBarValue = inviteCountList[count];
							}
							
							// lowerLimit ends as the last processed threshold, which serves as the
							// cap when the count exceeds them all.
							lowerLimit = inviteCountList[count];
						}
						
						count++;
						processReady++;
					});
				}
			}
		}
		
		while(processReady < processCount)
		{
			yield return 0;
		}

		// Count at or past every threshold: both values become the last threshold, which shows a
		// full bar.
		if(currentValue >= totalBarValue)
		{
			totalBarValue = lowerLimit;
			currentValue = totalBarValue;
		}

		_facebookRewardBar.TotalBarValue = totalBarValue;
		_facebookRewardBar.SetValue(currentValue);
		_facebookRewardText.text = LocalizationManager.instance.Get("ui_friend_rewards", currentValue, totalBarValue);
		_facebookRewardText.Commit();
	}

	/// <summary>
	/// Clears dismissCBEnable so that OnDismissButton will no longer call the caller's dismiss
	/// callback, and queues the gacha result popup to open once this popup has closed.
	/// OpenSearchFriendPopupAgain is passed as the way back from that popup.
	/// </summary>
	private void	OpenCharacterPopup(string characterDmId)
	{
		_localModel.dismissCBEnable	= false;

		OnUICloseReady = () =>
		{
			PopupManager.ShowPopup(PopupDataModel.GachaResult(true, characterDmId, characterDmId, GachaResultPopUpController.SetByScene.Collection, OpenSearchFriendPopupAgain, null, null, true), SceneTransitionManager.Scene.GachaResultPopUpScene, true, true);	
		};

		OnCloseButton();
	}
	
	
	/// <summary>
	/// Reopens a new search popup that carries the same dismiss callback.
	/// </summary>
	private void	OpenSearchFriendPopupAgain()
	{
		PopupManager.ShowPopup(PopupDataModel.SearchFriend(_localModel.dismissCB),SceneTransitionManager.Scene.SearchFriendsPopUpScene, true, true);	
	}

	/// <summary>
	/// Called by the list for each visible row. An index past the loaded results hides the row's
	/// children instead of binding data.
	/// </summary>
	private void ConfigureSearchInstance(Transform row, int i)
	{
		ItemSearchBehaviour rowBhv = row.GetComponent<ItemSearchBehaviour>();

		if(i < _searchList.Count)
		{
			rowBhv.viewCamera = _searchScrollableList.camera; 
			
			rowBhv.FriendId = _searchList[i].id;
			rowBhv.FriendName = _searchList[i].nickname;
			rowBhv.Status = _searchList[i].status;

			rowBhv.AddButton.viewCamera = _searchScrollableList.camera;
			rowBhv.AddButton.Id = _searchList[i].id;
			
			// The handler is removed before being added, so a reused row keeps a single
			// subscription.
			rowBhv.AddButton.ButtonPressedEvent -= buttonAddCallback;
			rowBhv.AddButton.ButtonPressedEvent += buttonAddCallback;

			// The thumbnail address is built from AppConfig.Server and the friend id.
			rowBhv.Init(_searchList[i].pendingFriend, AppConfig.Server + "/user/" + _searchList[i].id + "/thumb");
		}
		else
		{
			rowBhv.gameObject.SetChildrenActiveRecursively(false);
		}
	}

	private void ConfigureLoadingSearchInstance(Transform row, int i)
	{
		ItemSearchBehaviour rowBhv = row.GetComponent<ItemSearchBehaviour>();

		rowBhv.SetLoading();
	}

	/// <summary>
	/// Marks every result with the pressed button's id as pending, so a row rebuilt later for it is
	/// initialised in the pending state.
	/// </summary>
	private void	buttonAddCallback(tk2dButton source)
	{
		for(int i = 0; i < _searchList.Count; i++)
		{
			if(_searchList[i].id == source.Id)
			{
				_searchList[i].pendingFriend = true;
			}
		}
	}
	#endregion

	/// <summary>
	/// IsWaiting stays true until the response arrives. On an error no rows are added and
	/// IsLastPage is left as it was. For example, 65 matches arrive as 30, 30 and 5, so _searchList
	/// grows to 30, 60 and 65, with ReloadData called on each new count.
	/// </summary>
	private void CallbackPaginationSearchList(int page)
	{
		_searchScrollableList.IsWaiting = true;
		
		SessionManager.instance.SearchForFriends(SEARCH_LIST_PAGE_LIMIT, page, _textInputString, resp =>
		                                         {
													if(_isDestroyed)
													{
														return;
													}
													_searchScrollableList.IsWaiting = false;
													
													if(resp.error != null)
													{
														return;
													}

													foreach(FriendDataModel friend in resp.friends.Values)
													{
														_searchList.Add(friend);
													}

													_searchScrollableList.IsLastPage = resp.isLastPage;
													_searchScrollableList.ReloadData(_searchList.Count);

													// The empty-result label appears only once the
													// server reports the last page and nothing was
													// found.
													if(resp.isLastPage && _searchList.Count == 0)
													{
														_emptyResultText.gameObject.SetActive(true);
													}
												});
	}

	#region facebook search list
	private void ConfigureLoadingFacebookSearchInstance(Transform row, int i)
	{
		FacebookItemSearchBehaviour rowBhv = row.GetComponent<FacebookItemSearchBehaviour>();
		
		rowBhv.SetLoading();
	}
	#endregion

	/// <summary>
	/// Marks the list as finished and reloads it with zero rows; _searchList itself is replaced
	/// only in OnTextInputDone.
	/// </summary>
	private void ResetSearchList()
	{
		_searchScrollableList.IsLastPage = true;
		_searchScrollableList.ReloadData(0);
	}

	#region UI Events
	private void onPressOnText()
	{

	}

	/// <summary>
	/// The caller's callback runs only if it is set and not disabled by OpenCharacterPopup, and it
	/// runs before the popup closes.
	/// </summary>
	private void OnDismissButton()
	{
		if(_localModel.dismissCB != null && _localModel.dismissCBEnable)
		{
			_localModel.dismissCB();
		}

		ResetSearchList();
		OnCloseButton();
	}

	/// <summary>
	/// A registered user with a token sends an invite; a registered user without one is offered a
	/// logout confirmation; a guest is sent to the Facebook upgrade flow.
	/// </summary>
	private void FacebookSearchButton()
	{
		if(MobageHelper.Instance.IsRegisteredUser())
		{
			if(_iSLoggedInFb)
			{
				StartCoroutine(FacebookInviteCoroutine());
			}
			else
			{
				PopupManager.ShowPopup(PopupDataModel.CancelOk(LocalizationManager.instance.Get("ui_facebook_logout_title"), LocalizationManager.instance.Get("ui_facebook_logout_body"), 
				                                               () =>{MobageHelper.Instance.Logout();}, null));
			}
		}
		else
		{
			MobageHelper.Instance.UpgradeGuestUserWithFacebook();
		}
	}

	/// <summary>
	/// StopCoroutine by name works because the coroutine is started by the same string. Each resume
	/// therefore restarts the 5-second delay instead of stacking calls.
	/// </summary>
	private void	OnApplicationPause(bool pause)
	{
		StopCoroutine("BackFromPauseCoroutine");

		if(!pause)
		{
			StartCoroutine("BackFromPauseCoroutine");
		}
	}

	private IEnumerator	BackFromPauseCoroutine()
	{
		yield return new WaitForSeconds(5);

		MobageHelper.Instance.BackFromPause();
	}

	/// <summary>
	/// Shows a transparent loading popup, refreshes the reward panel, then sends the invite
	/// request; the loading popup is cleared as soon as any response arrives.
	/// </summary>
	private IEnumerator FacebookInviteCoroutine()
	{
		loadingId = LoadingPopupManager.ShowLoadingPopup(0, LoadingPopupManager.LoadingType.transparent);
		
		yield return StartCoroutine(InitFacebookUI());

		Singleton<SocialManagerAndroid>.instance.RequestFacebook(_textStrings["ui_friends_request_body"], _textStrings["ui_friends_request_title"], null,
			socialDataModel =>
			{
				LoadingPopupManager.ClearLoadingPopup(loadingId);
				HandleFacebookResponse(socialDataModel.type, _textStrings["ui_title_notification"], () =>
				{

				});
			});
	}

	/// <summary>
	/// Response types not listed here do nothing.
	/// </summary>
	private void HandleFacebookResponse(SocialManagerBase.ResponseServerType responseServerType, string title, System.Action successCb)
	{
		switch(responseServerType)
		{
		case SocialManagerBase.ResponseServerType.Success:
			successCb();
			break;
		case SocialManagerBase.ResponseServerType.Cancel:
			LoadingPopupManager.ClearLoadingPopup(loadingId);
			break;
		case SocialManagerBase.ResponseServerType.ErrorConnection:	//No hay conexion con facebook
			LoadingPopupManager.ClearLoadingPopup(loadingId);
			PopupManager.ShowPopup(PopupDataModel.Ok(title, _textStrings["ui_facebook_error"]));
			break;
		case SocialManagerBase.ResponseServerType.UserDeniedApp:	//El usuario no acepto
			LoadingPopupManager.ClearLoadingPopup(loadingId);
			PopupManager.ShowPopup(PopupDataModel.Ok(title, _textStrings["ui_facebook_denied"]));
			break;
		case SocialManagerBase.ResponseServerType.Fail:
			LoadingPopupManager.ClearLoadingPopup(loadingId);
			PopupManager.ShowPopup(PopupDataModel.Ok(title, _textStrings["ui_facebook_fail"]));
			break;
		}
	}

	/// <summary>
	/// _isInMain flips before the slide starts, and _isInTransition blocks the back key until the
	/// slide completes.
	/// </summary>
	private void SearchButton()
	{
		_isInMain = false;

		StartCoroutine(SearchCoroutine());

	}

	/// <summary>
	/// Back button, list colliders and the GameSearch selection are enabled only in the sequence's
	/// OnComplete, so nothing can be touched mid-slide.
	/// </summary>
	private IEnumerator SearchCoroutine()
	{
		_searchGameObject.SetChildrenActiveRecursively(true);
		_isInTransition = true;

		SequenceParms seqParams = new SequenceParms().OnComplete(delegate()
		                                                         {                                             
																	_listSearchArrow.SetActive(true);
																	_backButton.Alpha = 1;
																	_backButton.enabled = true;
																	_searchScrollableList.EnableColliders(true);

																	_listSelected = ListSelected.GameSearch;
																	
																	_isInTransition = false;
																	
																	_notLoggedInFbUI.EnableRenderRecursively(false);
																	
																	_textInput.Text = string.Empty;
																	_textInputString = string.Empty;
		                                                         });
		
		Sequence					seq				= new Sequence(seqParams);
		Vector3						componentFinalPosition;
		
		componentFinalPosition	= new Vector3(COMPONENT_RIGTH_POSITION, _searchComponents.transform.localPosition.y,
                                            _searchComponents.transform.localPosition.z);
		
		seq.Insert(COMPONENT_CENTER_POSITION, HOTween.To(_searchComponents.transform, COMPONENT_TRANSITION_TIME, new TweenParms().Prop("localPosition", componentFinalPosition).Ease(EaseType.Linear)));
		
		seq.Play();
		
		yield return 1;
	}
	
	private void BackButton()
	{
		StartCoroutine(BackButtonCoroutine());
	}
	
	/// <summary>
	/// There is no transition lock here: the state switches back to main at once while the tween is
	/// still playing.
	/// </summary>
	private IEnumerator BackButtonCoroutine()
	{
		Sequence	seq = new Sequence();
		
		Vector3	componentFinalPosition;
		componentFinalPosition	= new Vector3(COMPONENT_CENTER_POSITION, _searchComponents.transform.localPosition.y,
		                                      _searchComponents.transform.localPosition.z);
		seq.Insert(COMPONENT_CENTER_POSITION, HOTween.To(_searchComponents.transform, COMPONENT_TRANSITION_TIME, new TweenParms().Prop("localPosition", componentFinalPosition).Ease(EaseType.Linear)));
		
		_textInput.Text = string.Empty;
		_textInputString = string.Empty;
		
		ResetSearchList();

		_listSearchArrow.SetActive(false);
		
		_notLoggedInFbUI.EnableRenderRecursively(true);

		seq.Play();
		
		_isInMain		= true;

		_backButton.Alpha = 0;
		_backButton.enabled = false;

		_listSelected = ListSelected.None;
		
		yield return 1;
	}
	
	private void ShowMaxSelectedWarning()
	{
		PopupManager.ShowPopup(PopupDataModel.Ok(_textStrings["ui_title_notification"], _textStrings["ui_friends_maximum"], (System.Action)null));
	}
	
	#endregion

	#region keyboard text input
	/// <summary>
	/// Called each frame from Update once started. Text is copied from the device keyboard only
	/// while the label fits maxCharacterLength, and the input cursor is hidden while SearchLayer is
	/// active.
	/// </summary>
	private void updateTextInputDevice()
	{
		if (_textInput.Keyboard != null && _textInput.Keyboard.active)
		{
			if(_textInput.inputLabel.text.Length <= _textInput.maxCharacterLength)
			{
				_textInputString = _textInput.Text;
				_textInput.inputLabel.text = _textInputString;
				_textInput.inputLabel.Commit();
				_textInput.SetCursorPosition();
			}
		}
		
		if (_textInput.Keyboard != null && _textInput.Keyboard.done)
		{
			if (_textInput.inputLabel.text.Length >= 0)
				OnTextInputDone();
		}
		
		if (SearchLayer.activeSelf)
		{
			_textInput.cursor.SetActive(false);
		}
	}
	
	/// <summary>
	/// Same as the device version, but it copies text only when it has changed and finishes on the
	/// Return key.
	/// </summary>
	private void updateTextInputEditor()
	{
		if(_textInputString != _textInput.inputLabel.text)
		{
			if(_textInput.inputLabel.text.Length <= _textInput.maxCharacterLength)
			{
				_textInputString = _textInput.Text;
				_textInput.inputLabel.text = _textInputString;
				_textInput.inputLabel.Commit();
				_textInput.SetCursorPosition();
			}
		}
		
		if (Input.GetKeyDown(KeyCode.Return))
		{
			if(_textInput.inputLabel.text.Length >= 0)
				OnTextInputDone();
		}
		
		if (SearchLayer.activeSelf)
		{
			_textInput.cursor.SetActive(false);
		}

	}
	
	/// <summary>
	/// Hides the input layer and the empty-result label. A query of at least MIN_WORDS_TO_FIND
	/// characters starts a fresh result list at the initial position; a shorter one empties the
	/// list and shows a warning.
	/// </summary>
	private void OnTextInputDone()
	{
		SearchLayer.SetActive(false);
		
		_emptyResultText.gameObject.SetActive(false);
		
		if(_textInputString.Length >= MIN_WORDS_TO_FIND)
		{		
			_searchList 		= new List<FriendDataModel>();

			_searchScrollableList.transform.localPosition = new Vector3(0, LIST_SEARCH_INITIAL_POSITION, 0);

			_searchScrollableList.ResetList();
			_searchScrollableList.ReloadData(_searchList.Count);
		}
		else
		{
			ResetSearchList();
			PopupManager.ShowPopup(PopupDataModel.Ok(_textStrings["ui_title_notification"], _textStrings["ui_search_friend_min_word_to_search"], (System.Action)null));
		}
	}
	#endregion

	/// <summary>
	/// The list object and the reward creatures are destroyed explicitly. _isDestroyed makes a
	/// repeated call do nothing and stops pending callbacks.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if(!_isDestroyed)
		{
			Destroy(_listSearchGameObject);
			
			foreach(FacebookRewardBehaviour facebookReward in _facebookRewards)
			{
				Destroy(facebookReward.Creature.gameObject);
			}
			
			_isStart = false;
			_isDestroyed = true;
		}
	}

	#region Model
	/// <summary>
	/// dismissCB runs on dismiss unless dismissCBEnable has been cleared by opening a character
	/// popup.
	/// </summary>
	public class Model : PopupDataModel
	{
		public System.Action dismissCB;
		public bool dismissCBEnable = true;
	}
	#endregion
}
