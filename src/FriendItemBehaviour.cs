/*
 * Drives one row of a friend list: the owner sets the friend data through the write-only
 * properties, then calls Init to draw the row, or InitFriendProm to turn the row into an invite
 * promotion. Once Init has run for a friend, Update redraws the coffee timer every frame from
 * UserProfileManager. The Configure methods hook outside handlers to the row's buttons once, so
 * the row can be reused. InitFriendProm asks the server for the player's total friend count and
 * fills a progress bar toward the next Social achievement's character reward. Pressing that
 * reward's button opens a popup for it. The _isDestroyed flag stops late server replies and
 * coroutines from touching a destroyed row.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Behaviour for a friend list entry. Contains UI references and their corresponding updates and calculated scripts.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class FriendItemBehaviour : UIButton
{
    #region Serialize Fields

	[SerializeField]
    private GameObject _coffeeSend;

	[SerializeField]
    private GameObject _coffeeEmpty;
	
	[SerializeField]
	private tk2dTextMesh _coffeeTimer;

	[SerializeField]
	private Thumbnail _friendPhoto;
	
	[SerializeField]
	private GameObject _friendStatusBusy;
	
	[SerializeField]
	private GameObject _friendStatusOffline;
	
	[SerializeField]
	private GameObject _friendStatusOnline;

	[SerializeField]
	private tk2dTextMesh _playerNameText;

	[SerializeField]
	private tk2dTextMesh _rankNumberText;

	[SerializeField]
	private tk2dTextMesh _scoreText;
	
	[SerializeField]
	private GameObject _slotDeco;
	
	[SerializeField]
	private UIButton _inviteFriendButton;
	
	[SerializeField]
	private UIButton _sendCoffeeButton;
	
	[SerializeField]
	private tk2dSprite _rankFrame;

	[SerializeField]
	private GameObject _crownImage;
	
	[SerializeField]
	private UIButton _challengeButton;
	
	[SerializeField]
	private GameObject _challengeBusyFrame;
	
	[SerializeField]
	private GameObject _challengeOfflineFrame;
	
	[SerializeField]
	private GameObject _loadingObject;
	
	[SerializeField]
	private GameObject _itemObject;

	[SerializeField]
	private GameObject _friendPromote;
	
	[SerializeField]
	private GameObject _FriendItemObj;
	
	
	#region Facebook reward

	[SerializeField]
	private FacebookRewardBehaviour _fbReward;
	
	[SerializeField]
	private UIBar _facebookRewardBar;
	
	[SerializeField]
	private tk2dTextMesh _facebookRewardText;
	
	[SerializeField]
	private UIButton _characterRewardButton;
	
	[SerializeField]
	private UIButton _openSearchFriendButton;

	#endregion
	
	#endregion
	
	/// friend related variables
	private Color normalTextColor;
	/// <summary>
	/// Lets Update redraw the coffee timer. Only Init sets it, and only for a friend's row. Init
	/// clears it at its start and SetLoading clears it too.
	/// </summary>
	private bool _init = false;
	private string _friendId = null;
	private string _friendName = null;

	#region Facebook reward
	/// <summary>
	/// Set when the reward character loads in ConfigureInvitePromotion.
	/// OpenCharacterRewardDescription passes it as the id to the popup.
	/// </summary>
	private string _nextFBCharacterRewardId;
	#endregion
	
	private ServerUtilities.FriendStatus _status;
	private int _friendRank = 0;
	private int _friendScore = 0;
	/// <summary>
	/// Set through CoffeeTimeout. Update reads the delay from UserProfileManager instead of this
	/// field.
	/// </summary>
	private long _coffeeTimeout = 0;
	private bool _lastWeekWinner = false;
	
	// clean-up parameter
	private bool _isDestroyed = false;
	
	// 'coffee button callback set' parameter
	private bool coffeeCallbackSetted = false;
	// 'challenge button callback set' parameter
	private bool challengeCallbackSetted = false;
	
	/// <summary>
	/// This flag and the one below keep ConfigureCharacterRewardBtn and ConfigureOpenSearchBtn from
	/// adding their handlers more than once.
	/// </summary>
	private bool characterRewardCallbackSetted = false;
	
	private bool openSearchFriendCallbackSetted = false;
	
	
	/// <summary>
	/// While true, Start, Update, ConfigureCoffee, ConfigureChallenge and SetLoading return at
	/// once. Init clears it.
	/// </summary>
	private bool isLastElement = false;
	
	private Color yourNameColor = new Color(256f, 256f, 256f, 256f);


	/// <summary>
	/// Stored by ConfigureCharacterRewardBtn and passed to the reward popup, not subscribed to any
	/// button.
	/// </summary>
	private System.Action _dismissCb = null;
	
	#region get/set-er
	/// <summary>
	/// Sets the friend Id.
	/// </summary>
	public string FriendId
	{
		// Like the other setters here, this only stores the value and nothing is redrawn. Set
		// FriendName, status, FriendRank, FriendScore and LastWeekWinner before calling Init,
		// which reads them all.
		set { _friendId = value; }
	}

	/// <summary>
	/// Sets the friend name.
	/// </summary>
	public string FriendName
	{
		set { _friendName = value; }
	}

	/// <summary>
	/// Sets the status.
	/// </summary>
	public ServerUtilities.FriendStatus status
	{
		set { _status = value; }
	}

	/// <summary>
	/// Sets the friend rank.
	/// </summary>
	public int FriendRank
	{
		set { _friendRank = value; }
	}

	// set coffee timeout
	public long CoffeeTimeout
	{
		set { _coffeeTimeout = value; }
	}

	/// <summary>
	/// Sets the friend score.
	/// </summary>
	public int FriendScore
	{
		set { _friendScore = value; }
	}

	/// <summary>
	/// Sets whether last week winner.
	/// </summary>
	public bool LastWeekWinner
	{
		set { _lastWeekWinner = value; }
	}

	/// <summary>
	/// Sets whether is last friend element.
	/// </summary>
	public bool IsLastElement
	{
		set{ isLastElement = value;}
	}

	/// <summary>
	/// Properties for the invite friend button.
	/// </summary>
	public UIButton InviteFriendButton
	{
		get { return _inviteFriendButton; }
	}

	/// <summary>
	/// Properties for the send coffee button.
	/// </summary>
	public UIButton SendCoffeeButton
	{
		get { return _sendCoffeeButton; }
	}

	/// <summary>
	/// Properties for the challenge friend button.
	/// </summary>
	public UIButton ChallengeFriendButton
	{
		get { return _challengeButton; }
	}
	
	#endregion
	
	/// <summary>
	/// Override @link.Awake function, called on startup.
	/// Stores the normal name color and hides the invite promotion object.
	/// </summary>
	public override void Awake()
	{
		// Kept before Init can change the label's color, so a friend's row can get the prefab
		// color back after the same object showed the player's own row.
		normalTextColor = _playerNameText.color;

		Extensions.SetChildrenActiveRecursively(_friendPromote, false);

		base.Awake();

	}

	/// <summary>
	/// Override @link.Start function, called on startup.
	/// </summary>
	public override void Start()
	{
		base.Start();
		if (isLastElement)
		{
			return;
		}

		_sendCoffeeButton.ButtonPressedEvent += buttonCoffeeCallback;
	}

	/// <summary>
	/// Override @link.Update function, called every frame.
	/// Decides which coffee object to render.
	/// </summary>
	public override void Update()
	{
		if (_isDestroyed || isLastElement)
		{
			return;
		}

		base.Update();
		
		if( _init == true)
		{
			// A delta of 0 leaves ctime null, so the send object is shown instead of a timer.
			long coffeeDelta = Singleton<UserProfileManager>.instance.GetFriendCoffeeDelta(_friendId);
			string ctime = null;
			if (coffeeDelta != 0)
			{
				ctime = TimeUtility.ConvertMilisecondsToTextTime(coffeeDelta);
			}
		
			// Any nonzero delta shows the empty-cup object with its text. If the conversion
			// returns an empty string, the send object shows as for 0.
			if (ctime != null && ctime != string.Empty)
			{
				Extensions.SetChildrenActiveRecursively(_coffeeEmpty, true);
				Extensions.SetChildrenActiveRecursively(_coffeeSend, false);
				_coffeeTimer.text = ctime;
				// A tk2d text mesh only rebuilds its geometry on Commit, so without it the new
				// time would not appear.
				_coffeeTimer.Commit();
			}
			else
			{
				Extensions.SetChildrenActiveRecursively(_coffeeEmpty, false);
				Extensions.SetChildrenActiveRecursively(_coffeeSend, true);
			}
		}
	}

	/// <summary>
	/// Configures the send coffee button.
	/// </summary>
	public void ConfigureCoffee(string id, Camera viewCamera, tk2dButton.ButtonHandlerDelegate cb)
	{
		if (isLastElement)
		{
			return;
		}

		// The Id is refreshed on every call, but the handler and camera are set only once. A
		// reused row keeps its first handler, which then sees the current Id on the pressed
		// button.
		_sendCoffeeButton.Id = id;

		// Without this guard, calling the method again on a reused row would subscribe cb again,
		// and one press would fire it several times.
		if (coffeeCallbackSetted == false)
		{
			_sendCoffeeButton.viewCamera = viewCamera;
			_sendCoffeeButton.ButtonPressedEvent += cb;
		}
		coffeeCallbackSetted = true;
	}

	/// <summary>
	/// Configures challenge.
	/// </summary>
	public void ConfigureChallenge(string id, Camera viewCamera, tk2dButton.ButtonHandlerDelegate cb)
	{
		if (isLastElement)
		{
			return;
		}

		_challengeButton.Id = id;
		if (challengeCallbackSetted == false)
		{
			_challengeButton.viewCamera = viewCamera;
			_challengeButton.ButtonPressedEvent += cb;
			// The up sprite is set in the same one-time block, so later calls leave the button's
			// sprite alone.
			_challengeButton.buttonUpSprite = "Btn_Challange";
		}
		challengeCallbackSetted = true;


	}

	public void SetLoading()
	{
		if (isLastElement)
		{
			return;
		}

		// Stops Update from redrawing the coffee objects while the loading object covers the row.
		_init = false;

		Extensions.SetChildrenActiveRecursively(_loadingObject, true);
		Extensions.SetChildrenActiveRecursively(_itemObject, false);
	}

	/// <summary>
	/// Initializes the friend item.
	/// Sets the thumbnail image, status objects, rank frame and labels.
	/// </summary>
	public void Init(bool isYou = false, string thumbnailUrl = "")
	{
		// HIDE INVITE PROMOTION OBJECT
		Extensions.SetChildrenActiveRecursively(_friendPromote, false);
		
		// Also undoes InitFriendProm, which hid this object and showed the promotion.
		Extensions.SetChildrenActiveRecursively(_FriendItemObj, true);
		
		_init = false;
		isLastElement = false;
		
		Extensions.SetChildrenActiveRecursively(_loadingObject, false);
		Extensions.SetChildrenActiveRecursively(_itemObject, true);

		// Cancels anything started by an earlier Init or InitFriendProm on this reused row. That
		// covers a thumbnail download still running, which could otherwise overwrite the new
		// photo, and a pending invite promotion retry.
		StopAllCoroutines();

		bool _youSlotActive = false;
	
		bool _friendStatusBusyActive = false;
		bool _challangeBusyFrameActive = false;
		
		bool _friendStatusOfflineActive = false;
		bool _challangeOfflineFrameActive = false;
		
		bool _friendStatusOnlineActive = false;
		bool _friendStatusOnlineDeltaActive = false;
		
		bool _disabledCoffeeButtonActive = false;
		
		bool _coffeeSendActive = false;
		
		Color _nameColor = normalTextColor;

		// default picture
		_friendPhoto.Reset();
		
		// thumbnail url set
		if (thumbnailUrl != string.Empty && _friendPhoto != null)
		{
			// Only a non-empty URL starts a download. An empty one leaves the default picture that
			// Reset restored.
			StartCoroutine(_friendPhoto.ChangeImageCoroutine(thumbnailUrl));
		}

		// The player's own row shows no status, challenge or coffee object and keeps _init false,
		// so Update never shows a coffee timer for it.
		if (isYou == true)
		{
			// you slot
			_youSlotActive = true;

			_disabledCoffeeButtonActive = false;
			_coffeeSendActive = false;

			_friendStatusBusyActive = false;
			_friendStatusOfflineActive = false;
			_friendStatusOnlineActive = false;

			_challangeBusyFrameActive = false;
			_challangeOfflineFrameActive = false;

			_nameColor = yourNameColor;
		}
		else
		{
			_nameColor = normalTextColor;
			_youSlotActive = false;

			// PLAYING shows the busy icon and busy frame. OFFLINE shows the offline icon and
			// frame. ONLINE shows the online icon and the challenge button. Any other status
			// leaves all of them hidden.
			if (_status == ServerUtilities.FriendStatus.PLAYING)
			{
				_friendStatusBusyActive = true;
				_challangeBusyFrameActive = true;

			}
			else if (_status == ServerUtilities.FriendStatus.OFFLINE)
			{
				_friendStatusOfflineActive = true;
				_challangeOfflineFrameActive = true;
			}
			else if (_status == ServerUtilities.FriendStatus.ONLINE)
			{
				_friendStatusOnlineActive = true;
				_friendStatusOnlineDeltaActive = true;
			}
			
			// Set only for friends. This lets Update pick which coffee object to show, since Init
			// itself hides both.
			_init = true;
		}

		bool isRankLessThanThree = false;
		// Ranks 1, 2 and 3 get gold, silver and bronze frames. Any other value, such as 0 or 4,
		// falls through to the plain FriendFrame below.
		switch(_friendRank){
		case 1:
			_rankFrame.SetSprite(_rankFrame.GetSpriteIdByName("RankFrame_Gold"));
			isRankLessThanThree = true;
			break;
		case 2:
			_rankFrame.SetSprite(_rankFrame.GetSpriteIdByName("RankFrame_Silver"));
			isRankLessThanThree = true;
			break;
		case 3:
			_rankFrame.SetSprite(_rankFrame.GetSpriteIdByName("RankFrame_Bronze"));
			isRankLessThanThree = true;
			break;
		}

		if(!isRankLessThanThree){
			_rankFrame.SetSprite(_rankFrame.GetSpriteIdByName("FriendFrame"));
		}

		// Crown for last week winner
		if(_lastWeekWinner == true){
			_crownImage.SetActive(true);
		}else{
			_crownImage.SetActive(false);
		}
		
		Extensions.SetChildrenActiveRecursively(_friendStatusBusy, _friendStatusBusyActive);
		Extensions.SetChildrenActiveRecursively(_challengeBusyFrame, _challangeBusyFrameActive);

		Extensions.SetChildrenActiveRecursively(_friendStatusOffline, _friendStatusOfflineActive);
		Extensions.SetChildrenActiveRecursively(_challengeOfflineFrame, _challangeOfflineFrameActive);

		Extensions.SetChildrenActiveRecursively(_friendStatusOnline, _friendStatusOnlineActive);
		// The whole challenge button is shown only for an ONLINE friend.
		Extensions.SetChildrenActiveRecursively(_challengeButton.gameObject, _friendStatusOnlineDeltaActive);

		Extensions.SetChildrenActiveRecursively(_slotDeco.gameObject, _youSlotActive);
		Extensions.SetChildrenActiveRecursively(_coffeeEmpty.gameObject, _disabledCoffeeButtonActive);
		Extensions.SetChildrenActiveRecursively(_coffeeSend.gameObject, _coffeeSendActive);

		_playerNameText.color = _nameColor;
		// The name is cut to 16 characters by Utilities.TruncateString before display.
		_playerNameText.text = Utilities.TruncateString(_friendName, 16, true);

		_rankNumberText.text = _friendRank.ToString();

		// A score of 1234567 is shown with comma grouping, for example as 1,234,567.
		_scoreText.text = Utilities.ParseToNumericFormat(_friendScore, Utilities.NumFormat.Coma);

		_playerNameText.Commit();		
		_rankNumberText.Commit();
		_scoreText.Commit();

	}

	public void ConfigureOpenSearchBtn(string id, Camera viewCamera, tk2dButton.ButtonHandlerDelegate cb)
	{
		_openSearchFriendButton.Id = id;
		
		// Same one-time pattern as ConfigureCoffee: the Id changes on every call, the handler is
		// added once.
		if ( !openSearchFriendCallbackSetted)
		{
			_openSearchFriendButton.viewCamera = viewCamera;
			_openSearchFriendButton.ButtonPressedEvent += cb;
		}
		openSearchFriendCallbackSetted = true;
	}

	#region Facebook reward
	public void ConfigureCharacterRewardBtn(string id, Camera viewCamera, System.Action cb)
	{
		_characterRewardButton.Id = id;
		
		if ( !characterRewardCallbackSetted)
		{
			_characterRewardButton.viewCamera = viewCamera;
			// The press goes to OpenCharacterRewardDescription, not to cb. cb is kept only for the
			// popup.
			_characterRewardButton.ButtonPressedEvent += OpenCharacterRewardDescription;
			
			_dismissCb = cb;
		}
		characterRewardCallbackSetted = true;
	}
	#endregion
	
	/// <summary>
	/// Initializes the friend invite promotion.
	/// </summary>
	public void InitFriendProm()
	{
		// The loading object stays visible until the friend-count reply arrives, because only the
		// reply's success path hides it.
		Extensions.SetChildrenActiveRecursively(_friendPromote, true);
		Extensions.SetChildrenActiveRecursively(_FriendItemObj, false);
		Extensions.SetChildrenActiveRecursively(_loadingObject, true);
		
		// A delay of 0 skips the wait, so the request starts on the coroutine's first step.
		StartCoroutine(ConfigureInvitePromotion(0f));
	}

	/// <summary>
	/// Configures the invite promotion.
	/// </summary>
	private IEnumerator ConfigureInvitePromotion(float timeToStart)
	{
		if(timeToStart>0){
			yield return new WaitForSeconds((float)timeToStart);
		}
		// The row may have been destroyed during the wait, so nothing is requested for it.
		if (_isDestroyed)
			yield break;
		
		Singleton<SessionManager>.instance.GetUserStat(ServerUtilities.StatType.TOTAL_FRIENDS,
			(ServerUtilities.StatsResponse resp)=>{
			
			// The reply can arrive after the row is gone. It is dropped so no destroyed objects
			// are touched.
			if (_isDestroyed)
				return;
			
			if(resp.error!=null){
				// On any error the request is tried again after 5 seconds. The loading object
				// stays visible meanwhile.
				StartCoroutine(ConfigureInvitePromotion(5.0f));
				return;
			}
			// A null value counts as 0 friends.
			int totalFriends = (resp.value!=null) ? Convert.ToInt32(resp.value.ToString()) : 0;
			int necessaryFriends = 0;
			// Only Social achievements count. The first one, in the order the dictionary gives,
			// whose target the player has not reached is used.
			foreach(AchievementDataModel friendAch in CacheManager.achievementDm.Values){
				if(friendAch.type!=AchievementDataModel.achievementType.Social)
					continue;
				// The target is one more than the stored comparison. A comparison of 4 gives 5
				// friends needed.
				necessaryFriends = Convert.ToInt32(friendAch.comparison) +1;
				if(totalFriends<necessaryFriends){
					
					// A missing gift leaves the reward UI unchanged. The loop still breaks, and
					// the check after it stays false because totalFriends is below
					// necessaryFriends.
					GiftDataModel gift = CacheManager.giftDm.ContainsKey(friendAch.giftId)? CacheManager.giftDm[friendAch.giftId] : null;
					if(gift != null){
						// The character loads asynchronously, so the bar and text update later,
						// inside this callback.
						DataModelQueue.GetSingle<CharacterDataModel>(gift.objectId, (character) => {
							
							if(character!=null){
								StartCoroutine(_fbReward.Init(character, necessaryFriends, totalFriends, null, "PopUpList") );
								_nextFBCharacterRewardId = character.id;
								
								_facebookRewardBar.TotalBarValue = necessaryFriends;
								// Inside this branch totalFriends is below necessaryFriends, so
								// the bar shows the real count: 3 of 5 gives a bar of 3 out of 5.
								_facebookRewardBar.SetValue((totalFriends<=necessaryFriends) ? totalFriends : necessaryFriends );
								
								_facebookRewardText.text = Singleton<LocalizationManager>.instance.Get("ui_friend_rewards", totalFriends, necessaryFriends);
								_facebookRewardText.Commit();
								
							}
							
						});
					}
					// Stops at the first unmet target, so only one reward is shown.
					break;

				}
			}
			
			
			// True when every Social target is met or none exists. With no Social achievements
			// necessaryFriends stays 0, so the text reads 0 of 0. The bar is shown full at 1 of 1
			// and the reward object is hidden.
			if(totalFriends>=necessaryFriends){
				_facebookRewardBar.TotalBarValue = 1;
				_facebookRewardBar.SetValue(1);

				_facebookRewardText.text = Singleton<LocalizationManager>.instance.Get("ui_friend_rewards", necessaryFriends , necessaryFriends);
				_facebookRewardText.Commit();
				
				Extensions.SetChildrenActiveRecursively(_fbReward.gameObject, false);
			}
			
			// Reached on every successful reply, even before the character load above has
			// finished.
			Extensions.SetChildrenActiveRecursively(_loadingObject, false);
			
		});	

	}

	private void OpenCharacterRewardDescription(tk2dButton source)
	{
		// Hides the menu's slider popup only when a BasicMenuController exists, so the reward
		// popup is not drawn under it.
		if(BasicMenuController.Instantiated)
		{
			BasicMenuController.instance.HideSliderPopUp();
		}
		
		// The same character id fills both id arguments. The stored _dismissCb goes with the popup
		// data.
		PopupManager.ShowPopup(PopupDataModel.GachaResult(true, _nextFBCharacterRewardId, _nextFBCharacterRewardId, GachaResultPopUpController.SetByScene.Collection, _dismissCb, null, null, true), 
			SceneTransitionManager.Scene.GachaResultPopUpScene, true, true);
	}
	
	/// <summary>
	/// Button delegate. Callbacks for the coffee button.
	/// </summary>
	private void buttonCoffeeCallback(tk2dButton source)
	{
	}

	/// <summary>
	/// OnDestroy raised event delegate.
	/// </summary>
	private void OnDestroy()
	{
		// Read by Update, ConfigureInvitePromotion and its server callback, which stop early once
		// the row is gone.
		_isDestroyed = true;
	}
}
