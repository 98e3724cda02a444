using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Popup shown while a PVP opponent is searched for. It joins the match channel and waits for
/// MatchManager to get an opponent, shows who was found, then closes and calls callback. In the
/// tutorial the search is scripted: the tutorial steps pick the opponent and finish the search.
/// </summary>
public class SearchingOpponentPopupController : PopupController
{
	private const float FOUND_SHOW_TIME = 1.5f;

	[SerializeField]
	private GameObject _searching;

	[SerializeField]
	private GameObject _found;

	[SerializeField]
	private tk2dTextMesh _opponentName;

	[SerializeField]
	private Thumbnail _opponentImage;

	private Model _localModel;

	protected override IEnumerator Start()
	{
		_localModel = model as Model;
		_searching.SetActive(true);
		_found.SetActive(false);
		if (TutorialState.IsDone)
		{
			StartCoroutine(SearchCoroutine());
		}
		else
		{
			// In the tutorial the popup's showing ends its step; the next steps script the search.
			TutorialState.FinishStep = true;
		}
		yield return StartCoroutine(base.Start());
	}

	private IEnumerator SearchCoroutine()
	{
		// MatchManager joins the match channel on its next frame.
		Singleton<MatchManager>.instance.state = MatchManager.State.startMatch;
		while (Singleton<MatchManager>.instance.matchEnemy == null)
		{
			yield return 0;
		}
		ShowOpponent();
		yield return new WaitForSeconds(FOUND_SHOW_TIME);
		OnUICloseReady = _localModel.callback;
		OnCloseButton();
	}

	private void ShowOpponent()
	{
		_searching.SetActive(false);
		_found.SetActive(true);
		_opponentName.text = Singleton<MatchManager>.instance.matchEnemy.name;
		_opponentName.Commit();
		_opponentImage.Reset();
		StartCoroutine(_opponentImage.ChangeImageCoroutine(Singleton<MatchManager>.instance.matchEnemy.thumbnail));
	}

	public void TutorialFirstSearchOpponentCoroutine()
	{
		Singleton<MatchManager>.instance.GenerateFirstPvpTutorialOpponent();
		TutorialState.FinishStep = true;
	}

	public void TutorialSecondSearchOpponentCoroutine()
	{
		Singleton<MatchManager>.instance.GenerateSecondPvpTutorialOpponent();
		TutorialState.FinishStep = true;
	}

	public void TutorialFinishSearch()
	{
		ShowOpponent();
		StartCoroutine(TutorialShowOpponentCoroutine());
	}

	// The found opponent stays on screen as long as in a search of its own before the step ends (and the next closes
	// the popup), so the popup has finished opening by then.
	private IEnumerator TutorialShowOpponentCoroutine()
	{
		yield return new WaitForSeconds(FOUND_SHOW_TIME);
		TutorialState.FinishStep = true;
	}

	public class Model : PopupDataModel
	{
		public Action callback;
	}
}
