using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Root of the puzzle scene. Once the player is online it loads the puzzle component of the
/// match's mode (PVP, a boss, or the tutorial) from Resources, hands it the scene's content and
/// camera and plays its music; the component's game flow starts when the scene has come in.
/// </summary>
public class PuzzleGameController : SceneController
{
	private static Dictionary<MatchManager.MatchPuzzleType, string> _componentPaths = new Dictionary<MatchManager.MatchPuzzleType, string>
	{
		{ MatchManager.MatchPuzzleType.PVP, ResourcesPath.PVPComponent },
		{ MatchManager.MatchPuzzleType.BossType0, ResourcesPath.BossType0Component },
		{ MatchManager.MatchPuzzleType.BossType2, ResourcesPath.BossType2Component },
		{ MatchManager.MatchPuzzleType.WordBoss, ResourcesPath.WordBossComponent },
		{ MatchManager.MatchPuzzleType.TutorialPart1, ResourcesPath.TutorialPart1Component }
	};

	private static Dictionary<MatchManager.MatchPuzzleType, Type> _componentTypes = new Dictionary<MatchManager.MatchPuzzleType, Type>
	{
		{ MatchManager.MatchPuzzleType.PVP, typeof(PVPComponent) },
		{ MatchManager.MatchPuzzleType.BossType0, typeof(BossType0Component) },
		{ MatchManager.MatchPuzzleType.BossType2, typeof(BossType2Component) },
		{ MatchManager.MatchPuzzleType.WordBoss, typeof(WordBossComponent) },
		{ MatchManager.MatchPuzzleType.TutorialPart1, typeof(TutorialPart1Component) }
	};

	[SerializeField]
	private PuzzleMainContent _mainContent;

	[SerializeField]
	private tk2dCamera _camera2D;

	private IPuzzleGameComponent _gameComponent;

	private void Start()
	{
		InitializationManager.instance.ExecuteOnState(InitializationManager.State.OnlineReady, delegate()
		{
			Init();
		});
	}

	private void Init()
	{
		MatchManager.MatchPuzzleType puzzleType = Singleton<MatchManager>.instance.PuzzleType;
		Object prefab = Resources.Load(_componentPaths[puzzleType], _componentTypes[puzzleType]);
		_gameComponent = (IPuzzleGameComponent)Instantiate(prefab);
		_gameComponent.GameComponentGameObject.transform.parent = transform;
		_gameComponent.PuzzleGameInit(_mainContent, _camera2D);
		PlayBackgroundMusic();
		SceneTransitionManager.readyToTransitionIn = true;
	}

	protected override void _OnEndTransitionIn()
	{
		StartCoroutine(_gameComponent.StartGameFlow());
	}

	/// <summary>
	/// The music is the component's, so nothing plays before the component is loaded.
	/// </summary>
	public override void PlayBackgroundMusic()
	{
		if (_gameComponent == null)
		{
			return;
		}
		AudioClip audioClip = (AudioClip)Resources.Load(_gameComponent.BGMResourcePath, typeof(AudioClip));
		Singleton<AudioManager>.instance.PlayMusic(audioClip, true);
	}

	/// <summary>
	/// A running match cannot be left with the back button.
	/// </summary>
	public override void OnBackButton()
	{
	}

	public void TutorialStep(int step)
	{
		((PuzzleTutorialComponent)_gameComponent).TutorialStep(step);
	}
}
