/*
 * Loads a normal and a blurred battle background once the session is connected, then fades the
 * blurred one out when the current scene becomes the battle scene and back in for any other scene.
 * Start launches the loading coroutine, which sets _isCreated only after both prefabs are loaded.
 * Update does nothing until then, and OnDestroy clears the flag again.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class BackGroundController : MonoBehaviour 
{
	static float _animationTime = 0.5f; // TIME in s

	[SerializeField] private PrefabProxy 	_normalBackgroundPrefab;
	[SerializeField] private PrefabProxy 	_blurBackgroundPrefab;

	bool _isCreated;
	bool _isDestroyed;

	SceneTransitionManager.Scene _currentScene;

	private void Start () 
	{
		StartCoroutine(BackgroundCoroutine());
	}

	private void Update()
	{
		if(_isCreated)
		{
			SceneTransitionManager.Scene scene = SceneTransitionManager.CurrentScene;
			
			// The fade runs only when the scene has changed and the transition manager reports the
			// background ready. Storing the scene means each change triggers a single fade.
			if(_currentScene != scene && SceneTransitionManager.IsBackgroundReady())
			{
				_currentScene = scene;

				Sequence seq = new Sequence();

				tk2dBaseSprite sprite = _blurBackgroundPrefab.Prefab.gameObject.GetComponent<tk2dBaseSprite>();

				switch(_currentScene)
				{
				case SceneTransitionManager.Scene.BattleScene:
					seq.Insert(0f, HOTween.To(sprite, _animationTime, "Alpha", 0));
					break;
				default:
					seq.Insert(0f, HOTween.To(sprite, _animationTime, "Alpha", 1));
					break;
				}
				
				seq.Play();
			}
		}
	}
		
	protected IEnumerator BackgroundCoroutine()
	{
		while(Singleton<SessionManager>.instance.connectedState != SessionManager.ConnectedState.Connected)
		{
			yield return 0;
		}

		// A bundle id of zero falls back to the default battle background id.
		int id = Singleton<MatchManager>.instance.BackgroundAssetBundleID == 0 ? Constants.defaultBattleBackgroundId : Singleton<MatchManager>.instance.BackgroundAssetBundleID;

		// The asset name uses the id minus the battle background offset. For example, id 1005 with
		// offset 1000 loads BattleBackground_5.prefab, and then BattleBackground_5_Blur.prefab.
		yield return StartCoroutine(_normalBackgroundPrefab.ChangeAssetCoroutine("BattleBackground_" + (id - CacheManager.constantsDM.assetBundleOffsets.BATTLE_BACKGROUND) + ".prefab", id));
		_normalBackgroundPrefab.Prefab.gameObject.layer = LayerMask.NameToLayer("Background");
		yield return StartCoroutine(_blurBackgroundPrefab.ChangeAssetCoroutine("BattleBackground_" + (id - CacheManager.constantsDM.assetBundleOffsets.BATTLE_BACKGROUND) + "_Blur.prefab", id));
		_blurBackgroundPrefab.Prefab.gameObject.layer = LayerMask.NameToLayer("Background");

		_isCreated = true;
	}

	private void OnDestroy()
	{
		if(!_isDestroyed)
		{
			// Clearing the flag stops Update from starting further fades.
			_isCreated = false;
			_isDestroyed = true;
		}
	}

	public void DestroyScene()
	{
		Destroy(gameObject);
	}
}
