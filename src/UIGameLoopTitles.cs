/*
 * Each showing runs as a coroutine on this component: StartTitleAnimation fires it and calls back
 * at the end, while the public IEnumerator overload lets a caller yield until it ends. A showing
 * sets the sprite, plays the title's sound if it has one, and scales the sprite up from zero over
 * _popTime. It then waits _holdTime, which makes about 1 s in all (0.3 + 0.7), and hides it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The big titles of a match (Ready, Go, round and battle results, time up...). One sprite shows
/// the title named "Title_" plus the enum name: it pops in, holds, and hides again.
/// </summary>
public class UIGameLoopTitles : MonoBehaviour
{
	public enum Title
	{
		Ready,
		Go,
		Round1,
		Round2,
		FinalRound,
		RoundWon,
		RoundLost,
		BattleWon,
		BattleLost,
		BossBattle,
		TimeUp,
		CaffeineBuzz,
		OutOfMoves
	}

	private const string _titlePrefix = "Title_";

	private const float _popTime = 0.3f;

	private const float _holdTime = 0.7f;

	/// <summary>
	/// Titles missing here play no sound; the ContainsKey check skips them.
	/// </summary>
	private static Dictionary<Title, string> _titleSounds = new Dictionary<Title, string>
	{
		{ Title.Ready, ResourcesPath.SfxReady },
		{ Title.Go, ResourcesPath.SfxGo },
		{ Title.RoundWon, ResourcesPath.SfxRoundWin },
		{ Title.RoundLost, ResourcesPath.SfxRoundLose },
		{ Title.CaffeineBuzz, ResourcesPath.SfxCaffeineBuzz }
	};

	[SerializeField]
	private tk2dSprite _title;

	/// <summary>
	/// Shown with the BossBattle title: the boss's picture (by boss index) and its rules.
	/// </summary>
	[SerializeField]
	private GameObject _bossDescription;

	[SerializeField]
	private tk2dTextMesh _bossDescriptionText;

	[SerializeField]
	private List<GameObject> _bossImages;

	private void Awake()
	{
		_title.gameObject.SetActive(false);
		_bossDescription.SetActive(false);
	}

	public void SetupBossDescription(int bossIndex, string description)
	{
		_bossDescriptionText.text = description;
		_bossDescriptionText.Commit();
		// Only the image at bossIndex is shown; an index outside the list shows none.
		for (int i = 0; i < _bossImages.Count; i++)
		{
			_bossImages[i].SetActive(i == bossIndex);
		}
	}

	public void StartTitleAnimation(Title title, Action callback)
	{
		StartCoroutine(StartTitleAnimationCoroutine(title, callback));
	}

	public IEnumerator StartTitleAnimationCoroutine(Title title)
	{
		yield return StartCoroutine(StartTitleAnimationCoroutine(title, null));
	}

	private IEnumerator StartTitleAnimationCoroutine(Title title, Action callback)
	{
		// Title.FinalRound asks for the sprite "Title_FinalRound", so renaming an enum value needs
		// the sprite renamed too.
		_title.SetSprite(_titlePrefix + title.ToString());
		// Scaled to zero before it is activated, so no frame shows it at full size.
		_title.transform.localScale = Vector3.zero;
		_title.gameObject.SetActive(true);
		// The boss panel shows whatever SetupBossDescription set last.
		_bossDescription.SetActive(title == Title.BossBattle);
		if (_titleSounds.ContainsKey(title))
		{
			AudioClip clip = (AudioClip)Resources.Load(_titleSounds[title], typeof(AudioClip));
			Singleton<AudioManager>.instance.PlaySfx(clip);
		}
		yield return StartCoroutine(HOTween.To(_title.transform, _popTime, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutElastic)).WaitForCompletion());
		yield return new WaitForSeconds(_holdTime);
		_title.gameObject.SetActive(false);
		_bossDescription.SetActive(false);
		// Runs after both are hidden, so the callback can start the next title at once.
		if (callback != null)
		{
			callback();
		}
	}
}
