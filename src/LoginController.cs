/*
 * Runs the login screen: it disables the tutorial dialog collider and clears loading popups. It
 * then polls the login helper each frame until a login succeeds, re-enables the collider and
 * destroys this object. The login buttons start a login only while none has succeeded, and the
 * privacy and terms buttons open web view popups.
 */
using System.Collections;
using UnityEngine;

using MobageTools;

public class LoginController : MonoBehaviour
{
	#region Inspector variables

	[SerializeField]
	private GameObject mobageButton;

	#endregion

	#region Unity Methods

	private void Awake()
	{
		mobageButton.SetChildrenActiveRecursively(true);
	}

	private void Start()
	{
		TutorialState.EnableDialogCollider(false);

		LoadingPopupManager.ClearAllLoadingPopups();
		
		StartCoroutine(WaitForLogin());
	}

	private IEnumerator WaitForLogin()
	{
		while (!MobageHelper.Instance.LoggedIn)
		{
			yield return 0;
		}

		TutorialState.EnableDialogCollider(true);

		Destroy(gameObject);
	}
	
	private void OnApplicationPause(bool pause) 
	{
		// Stopping by name first leaves at most one delayed call pending. On each return from
		// pause while still logged out, BackFromPause runs after 5 seconds.
		StopCoroutine("BackFromPauseCoroutine");		
		
		if (!MobageHelper.Instance.LoggedIn && !pause)
		{
			StartCoroutine("BackFromPauseCoroutine");
		}
	}
	
	private IEnumerator BackFromPauseCoroutine()
	{		
		yield return new WaitForSeconds(5f);
		
		MobageHelper.Instance.BackFromPause();
	}
	
	#endregion
	
	private void MobageLoginButton()
	{
		if (!MobageHelper.Instance.LoggedIn)
		{
			MobageHelper.Instance.LoginWithMobage();
		}
	}
	
	private void FacebookLoginButton()
	{
		if (!MobageHelper.Instance.LoggedIn)
		{
			MobageHelper.Instance.LogIntoMobageWithFacebook();
		}
	}
	
	private void SkipButton()
	{
		if (!MobageHelper.Instance.LoggedIn)
		{
			MobageHelper.Instance.LoginAsGuest();
		}
	}

	private void PrivacyButton()
	{
		const string url = "http://app.mobage.com/privacy";
		
		PopupManager.ShowPopup(PopupDataModel.WebView(url, WebViewPopUpController.TransitionFrom.NONE), 
			SceneTransitionManager.Scene.WebViewPopUpScene);
	}
	
	private void TermsButton()
	{
		const string url = "http://app.mobage.com/terms";
		
		PopupManager.ShowPopup(PopupDataModel.WebView(url, WebViewPopUpController.TransitionFrom.NONE), 
			SceneTransitionManager.Scene.WebViewPopUpScene);
	}
}
