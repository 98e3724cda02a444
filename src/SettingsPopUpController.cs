/*
 * Runs the settings popup. On start it caches two localized strings, wires on/off toggles for
 * music, sound effects and push notifications from their current values, and writes user and build
 * details into a label. Every toggle press first records the OPENED_SETTINGS stat on the server,
 * then sets the volume to 1 or 0 or caches the notification choice. The other buttons open the
 * notice history, a help web view, or a logout confirmation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingsPopUpController : PopupController
{
	[SerializeField] UIButton 			_tutorialButton = null;
	[SerializeField] UIButton 			_noticeButton = null;
	[SerializeField] UIButton 			_helpButton = null;
	[SerializeField] UIButton 			_languageButton = null;
	[SerializeField] UIButton 			_mobageLogoutButton = null;

	[SerializeField] UIOnOffButton 		_musicOnOffButton = null;
	[SerializeField] UIOnOffButton 		_soundFxOnOffButton = null;
	[SerializeField] UIOnOffButton 		_notificationOnOffButton = null;

	[SerializeField] tk2dTextMesh 		_userAndBuildData = null;

	private bool						_isDestroyed = false;

	private Model						_localModel;
	
	private int loadingId;
	
	private Dictionary<string, string>	_textStrings;

	private bool						_isLoggingToFb;

	#region Mono Behaviour

	/// <summary>
	/// Strings are loaded before configure, because the logout confirmation reads them.
	/// </summary>
	protected override IEnumerator Start()
	{
		base.Start();

		_localModel 	= model as Model;

		_textStrings 	= new Dictionary<string, string>();
		onLocalize();

		configure();
		
		yield return 1;
	}

	#endregion

	private void onLocalize()
	{
		_textStrings.Add("ui_logout", LocalizationManager.instance.Get("ui_logout"));
		_textStrings.Add("ui_body_really_logout", LocalizationManager.instance.Get("ui_body_really_logout"));
	}
	
	#region Configure
	private void configure()
	{
		ConfigureMusicButton();
		ConfigureSoundButton();
		ConfigureNotificationButton();
		ConfigureLogoutButton();

		ConfigureUserAndBuildDataLabel();
    }

    /// <summary>
    /// The toggle starts on when the music volume is above zero. Handlers are added once, at start.
    /// </summary>
    private void ConfigureMusicButton()
    {
        _musicOnOffButton.OnButton.ButtonPressedEvent 	+= MusicOnCallback;
        _musicOnOffButton.OffButton.ButtonPressedEvent 	+= MusicOffCallback;

        _musicOnOffButton.Init(AudioManager.instance.MusicVolume > 0.0f);
    }

    private void ConfigureSoundButton()
    {		
        _soundFxOnOffButton.OnButton.ButtonPressedEvent += SoundFxOnCallback;
        _soundFxOnOffButton.OffButton.ButtonPressedEvent += SoundFxOffCallback;

        _soundFxOnOffButton.Init(AudioManager.instance.SfxVolume > 0.0f);
    }

    private void ConfigureNotificationButton()
    {
        _notificationOnOffButton.OnButton.ButtonPressedEvent += NotificationOnCallback;
        _notificationOnOffButton.OffButton.ButtonPressedEvent += NotificationFxOffCallback;

        // The toggle starts from the cached push-notification preference, not from a server value.
        _notificationOnOffButton.Init(UserProfileManager.instance.GetCacheUserPushNotification());
    }

	private void ConfigureLogoutButton()
	{
	}

    /// <summary>
    /// The label shows the nickname, then the account id line, then version, build date, hash and
    /// environment, followed by the platform.
    /// </summary>
    private void ConfigureUserAndBuildDataLabel()
    {
		string	user = UserProfileManager.instance.UserProfile.nickname + "\nMobage ID: " + UserProfileManager.instance.UserProfile.mobageId;
        string build = string.Empty;
        build += AppConfig.clientVersion;
        build += " Date: " + AppConfig.buildDate;
        build += " Hash: " + AppConfig.buildHash;
        build += " " + AppConfig.currentEnvironmentType.ToString();
		
		_userAndBuildData.text = user + "\n" + build + " - " + AppConfig.platform.ToString();
        _userAndBuildData.Commit();
    }
	#endregion

	#region Logic

	/// <summary>
	/// Sent on every toggle press, not only the first.
	/// </summary>
	private void SetStats()
	{
		SessionManager.instance.SetUserStat("OPENED_SETTINGS", "true");
	}

	#endregion
	
	#region UI Events

	private void OnDismissButton()
	{
		if(_localModel.dismissCB != null)
		{
			_localModel.dismissCB();
		}
		OnCloseButton();
	}

	/// <summary>
	/// Closes settings first, then opens the notice history with the same dismiss callback, so that
	/// callback fires when the notice popup is dismissed.
	/// </summary>
	private void NoticeButton()
	{

		OnCloseButton();

		PopupManager.ShowPopup(PopupDataModel.CancelOk(string.Empty, string.Empty, _localModel.dismissCB, null), SceneTransitionManager.Scene.NoticeHistoryPopupScene, true, true);
	}

	/// <summary>
	/// Opens a bundled local help page in a web view on top of settings, without closing it.
	/// </summary>
	private void HelpButton()
	{
		string url = "file:///android_asset/Help/WOThelp.html";

		PopupManager.ShowPopup(PopupDataModel.WebView(url, WebViewPopUpController.TransitionFrom.NONE, null), SceneTransitionManager.Scene.WebViewPopUpScene, true, true);
	}

	private void LenguageButton()
	{

	}

	/// <summary>
	/// Logout happens only if the user confirms in the Cancel/Ok popup.
	/// </summary>
	private void MobageLogoutButton()
	{
		PopupManager.ShowPopup(PopupDataModel.CancelOk(_textStrings["ui_logout"], _textStrings["ui_body_really_logout"], () =>{MobageTools.MobageHelper.Instance.Logout();}, null));
	}

    /// <summary>
    /// Music is set to full volume 1.0, not restored to an earlier level.
    /// </summary>
    private void MusicOnCallback(tk2dButton source)
    {
		SetStats();
		AudioManager.instance.MusicVolume = 1.0f;
    }

    private void MusicOffCallback(tk2dButton source)
    {
		SetStats();
        AudioManager.instance.MusicVolume = 0.0f;
    }

    private void SoundFxOnCallback(tk2dButton source)
    {
		SetStats();
        AudioManager.instance.SfxVolume = 1.0f;
    } 

    private void SoundFxOffCallback(tk2dButton source)
    {
		SetStats();
        AudioManager.instance.SfxVolume = 0.0f;
    } 

    private void NotificationOnCallback(tk2dButton source)
    {
		SetStats();
		UserProfileManager.instance.CacheUserPushNotification(true);
    } 

    private void NotificationFxOffCallback(tk2dButton source)
    {	
		SetStats();
		UserProfileManager.instance.CacheUserPushNotification(false);
    } 

	#endregion

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if(!_isDestroyed)
		{
			_isDestroyed = true;
		}
	}

	#region Model
	/// <summary>
	/// dismissCB is optional; OnDismissButton skips it when null.
	/// </summary>
	public class Model : PopupDataModel
	{
		public System.Action dismissCB;
	}
	#endregion
}
