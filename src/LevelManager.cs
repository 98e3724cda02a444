/*
 * Builds the level markers, path segments and friend avatars for one map, then plays the
 * transition from the last match result. Init loads the player's history, first-time flags and
 * last score. InstantiateLevel is called once per level group, where index 0 is the level itself
 * and indices 1 and 2 are neighbours used as segment ends and as previous and next references. The
 * current level, last PVP level, last boss level and current segment are filled during those
 * calls. PrepareToAnimate and then StartLevelAnimations must therefore run after every level is
 * built.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Prime31;

public class LevelManager : MonoBehaviour {
	private const int AVATAR_SEG_OFFSET  = 22;
	private const int AVATAR_BOSS_OFFSET = 65;
	private const int AVATAR_PVP_OFFSET  = 50;
	
	[SerializeField]
	private LevelPvpBehaviour _PVPLevelPrefab;
	[SerializeField]
	private LevelBossBehaviour _BossLevelPrefab;
	[SerializeField]
	private MapSegment _mapSegment;
	[SerializeField]
	private UIFriendAvatar _friendAvatar;
	
	private List<UIFriendAvatar> _avatarsList = new List<UIFriendAvatar>();
	private Camera _viewCamera;

	private VisualLevelBehaviour[] _visualLevel;
	private GameLevelDataModel.BattleType _battleType;
	
	private LevelData _currentLevelChache;
	private Dictionary<string, GameLevelHistory> _playerLevels;
	
	private VisualLevelBehaviour _nextLevelReference;
	private VisualLevelBehaviour _previousLevelReference;
	
	private int _lastScore;
	private bool _isFirstTimeLevel;
	private bool _isFirstTimeMap;
	
	private GameObject _currentLevelObj;
	private GameObject _lastPlayedLevelObj;
	private string _currentLevelID;
	
	private LevelData _currentLevelData;
	private LevelData _lastPvpPlayed;
	private LevelData _lastBossPlayed;
	private LevelData _nextLevelToPlay;
	
	private Transform _segmentFirstPoint;
	private Transform _segmentSecondPoint;
	
	private Vector3 _segmentMiddlePos;

	private MapSegment _currentSegmentChache;
	private UIFriendAvatar _currentAvatarChache;

	private tk2dSpriteCollectionData _uiSprite;

	public List<UIFriendAvatar> AvatarList {
		get {
			return _avatarsList;
		}
	}

	public Camera ViewCamera {
		set {
			_viewCamera = value;
		}
	}

	public tk2dSpriteCollectionData UISpriteCollection {
		set {
			_uiSprite = value;
		}
	}

	/// <summary>
	/// When a level has been selected, this is not a first unlock and the played level was found on
	/// this map, the level just played is returned instead of the current one.
	/// </summary>
	public GameObject CurrentLevel {
		get {
			GameObject level = _currentLevelObj;
			if(MatchManager.instance.SelectedLevelID != string.Empty 
			   && MatchManager.instance.SelectedLevelID != null 
			   && !_isFirstTimeLevel 
			   && _lastPlayedLevelObj != null) {
				level = _lastPlayedLevelObj;
			}
			return level;
		}
	}

	public GameObject LastPlayedLevel {
		get {
			return _lastPlayedLevelObj;
		}
	}
	
	public void Init(string mapId) {
		_playerLevels 	 = UserProfileManager.instance.UserProfile.mapHistory[mapId].gameLevelHistory;
		_isFirstTimeLevel = UserProfileManager.instance.UserProfile.mapLevelState.isLevelFirstUnlock;
		_isFirstTimeMap = UserProfileManager.instance.UserProfile.mapLevelState.isMapFirstUnlock;
		_currentLevelID   = UserProfileManager.instance.UserProfile.mapLevelState.levelId;
		if(MatchManager.instance.matchRoundResult != null) {
			_lastScore = MatchManager.instance.matchRoundResult.playerMatchPoints;
		}
		// While the tutorial is not done, a tutorial result overrides the regular match points.
		if(!TutorialState.IsDone && MatchManager.instance.TutorialmatchRoundResult != null) {
			_lastScore = MatchManager.instance.TutorialmatchRoundResult.playerMatchPoints;
		}
	}
	

	public void InstantiateLevel(VisualLevelBehaviour[] levelGroup) {
		_visualLevel = levelGroup;
		bool isCurrent = false;
		bool isLocked = false;
		// A level with a history entry is unlocked; one without an entry is locked and gets no
		// history data.
		if(_playerLevels.ContainsKey(_visualLevel[0].GameLevelID)) {
			if(_visualLevel[0].GameLevelID == _currentLevelID) {
				_currentLevelObj = _visualLevel[0].gameObject;
				_nextLevelReference = _visualLevel[2] != null ? _visualLevel[2] : null;
				_previousLevelReference = _visualLevel[1] != null ? _visualLevel[1] : null; 
				isCurrent = true;
			}
			if(_visualLevel[0].GameLevelID == MatchManager.instance.SelectedLevelID) {
				_lastPlayedLevelObj = _visualLevel[0].gameObject;
			}
		} else {
			isLocked = true;
		}
		InitializeLevel(_visualLevel[0], isCurrent, isLocked);
	}
	
	private void InitializeLevel(VisualLevelBehaviour visualLevel, bool isCurrent, bool isLocked) {
		string levelId   = visualLevel.GameLevelID;
		_battleType = CacheManager.gameLevelDM[levelId].battleType; 
		switch(_battleType) {
			case GameLevelDataModel.BattleType.PVP:
				LevelData pvpBehaviour = PvpPrefabInstantiate();
				pvpBehaviour.SetLevelType(_battleType);
				if(!isLocked) {
					pvpBehaviour.SetPlayerLevelData(_playerLevels[levelId]);
				}
				if(!isLocked && !isCurrent) {
					// This is overwritten on each call, so after all groups are built it holds the
					// last unlocked, non-current PVP level in call order.
					_lastPvpPlayed = pvpBehaviour;
				}
				pvpBehaviour.Init(visualLevel, isCurrent, isLocked);

				InstantiateSegment(isCurrent, isLocked);

				UIFriendAvatar avatar;
				if(isCurrent) {
					_currentLevelData = pvpBehaviour;
					// The player's avatar sits above the current level and starts at zero scale;
					// StartLevelAnimations later shows it and starts its animation.
					avatar = InstantiateAvatarComponent(_visualLevel[0].transform.position, AVATAR_PVP_OFFSET);
					_currentAvatarChache = avatar;
					_currentAvatarChache.IsPlayerAvatar = true; 
					_currentAvatarChache.Init(null);
					_currentAvatarChache.gameObject.transform.localScale = Vector3.zero;
				} else {
					// Placed above the middle of the segment just built, so InstantiateSegment
					// must run first to set _segmentMiddlePos.
					avatar = InstantiateAvatarComponent(_segmentMiddlePos, AVATAR_SEG_OFFSET);
				}
				break;
			case GameLevelDataModel.BattleType.Boss:
				pvpBehaviour = BossPrefabInstantiate();
				pvpBehaviour.SetLevelType(_battleType);
				if(!isLocked) {
					pvpBehaviour.SetPlayerLevelData(_playerLevels[levelId]);
				}
				if(!isLocked && !isCurrent) {
					_lastBossPlayed = pvpBehaviour;
				}
				pvpBehaviour.Init(visualLevel, isCurrent, isLocked, _uiSprite);
				if(isCurrent) {
					_currentLevelData = pvpBehaviour;
					// Boss levels build no segment of their own, so the current segment is taken
					// from the neighbour at index 1.
					_currentSegmentChache = _visualLevel[1].GetComponentInChildren<MapSegment>();
					avatar = InstantiateAvatarComponent(_visualLevel[0].transform.position, AVATAR_BOSS_OFFSET);
					_currentAvatarChache = avatar;
					_currentAvatarChache.IsPlayerAvatar = true; 
					_currentAvatarChache.Init(null);
					_currentAvatarChache.gameObject.transform.localScale = Vector3.zero;
				}
				break;
		}
		
	}
	
	private LevelData PvpPrefabInstantiate() {
		LevelPvpBehaviour instance = (LevelPvpBehaviour)GameObject.Instantiate(_PVPLevelPrefab);
		instance.transform.parent = _visualLevel[0].gameObject.transform;
		instance.transform.localPosition = Vector2.zero;
		// The prefab must also carry a LevelData component, which is what the caller configures.
		return instance.GetComponent<LevelData>();
	}
	
	private LevelData BossPrefabInstantiate() {
		LevelBossBehaviour instance = (LevelBossBehaviour)GameObject.Instantiate(_BossLevelPrefab);
		instance.transform.parent = _visualLevel[0].gameObject.transform;
		instance.transform.localPosition = new Vector3(0, 0, -1); 
		return instance.GetComponent<LevelData>();
	}
	
	private void InstantiateSegment(bool isCurrent, bool isLocked) {
		// A missing neighbour leaves the point from the previous call, or the one given to
		// SetFirstLevel, in place.
		if(_visualLevel[1] != null) { 
			_segmentFirstPoint = _visualLevel[1].gameObject.transform; 
		} 
		if(_visualLevel[2] != null) { 
			_segmentSecondPoint = _visualLevel[2].gameObject.transform;
		}
		int maxPoints = CacheManager.gameLevelDM[_visualLevel[0].GameLevelID].pointToComplete;
		int currentPoints = isLocked ? 0 : _playerLevels[_visualLevel[0].GameLevelID].score;
		MapSegment instance = (MapSegment)GameObject.Instantiate(_mapSegment);
		instance.transform.parent = _visualLevel[0].gameObject.transform;
		if(isCurrent) {
			// The current level's segment starts without the points from the last match so they
			// can be animated in later. For example, a score of 8 with 3 just earned starts at 5,
			// and a last score above the total starts at 0.
			currentPoints = Mathf.Clamp(currentPoints - _lastScore, 0, currentPoints);
			_currentSegmentChache = instance;
		}
		instance.Init(_segmentFirstPoint, _segmentSecondPoint, maxPoints, currentPoints);
		_segmentMiddlePos = instance.GetMiddlePoint();
	}

	private UIFriendAvatar InstantiateAvatarComponent(Vector3 segmentPos, int OFFSET) {
		UIFriendAvatar instance = (UIFriendAvatar)GameObject.Instantiate(_friendAvatar);
		instance.gameObject.GetComponentInChildren<UIButton>().viewCamera = _viewCamera;
		instance.LevelId = _visualLevel[0].GetGameLevelID();
		instance.transform.parent = _visualLevel[0].gameObject.transform;
		// Raised by the offset in world units above the given position and put on the pop-up
		// layer; only the player's avatar is moved to the UI layer later.
		instance.transform.position = new Vector3(segmentPos.x, segmentPos.y + OFFSET, segmentPos.z);
		instance.gameObject.SetLayerRecursively((int)Layers.UIPopUp);
		_avatarsList.Add(instance);
		return instance;
	}

	public void PrepareToAnimate() {
		// Nothing is staged on a first map visit or when no level was current.
		if(_isFirstTimeMap) { return; }
		if(_currentLevelObj == null) { return; }
		if(_nextLevelReference != null) {
			_nextLevelToPlay = _nextLevelReference.GetComponentInChildren<LevelData>();
			_nextLevelToPlay.SetAnimationTurn(LevelData.MustAnimate.Next);
		}
		// After a PVP level is first unlocked, the last boss and PVP levels are staged as previous
		// and the current level as current. The boss object becomes _currentLevelObj, so
		// CurrentLevel points at it.
		if(_currentLevelData._levelType == GameLevelDataModel.BattleType.PVP && _isFirstTimeLevel && _lastBossPlayed != null) {
			_lastBossPlayed.SetAnimationTurn(LevelData.MustAnimate.Previous);
			_currentLevelData.SetAnimationTurn(LevelData.MustAnimate.Current);
			_currentLevelObj = _lastBossPlayed.gameObject;
			if(_lastPvpPlayed != null) {
				_lastPvpPlayed.SetAnimationTurn(LevelData.MustAnimate.Previous);
			}
		}
		if(_currentLevelData._levelType == GameLevelDataModel.BattleType.Boss) {
			_lastPvpPlayed.SetAnimationTurn(LevelData.MustAnimate.Previous);
			if(_isFirstTimeLevel) {
				_currentLevelData.SetAnimationTurn(LevelData.MustAnimate.Current);
				_currentSegmentChache.UpdatePath(_lastScore);
			}
		}
	}

	public IEnumerator StartLevelAnimations() {
		if(_currentLevelData != null) {
			if(_currentLevelData.GetLevelType() == GameLevelDataModel.BattleType.PVP && !_isFirstTimeMap) {
				if(_isFirstTimeLevel) {
					if(_lastBossPlayed != null) {
						// The order matters: the beaten boss shows its stars, the last PVP level
						// gets its lock event, and only then does the new current level unlock.
						yield return StartCoroutine(_lastBossPlayed.CallLevelAnimation(LevelData.LevelEvent.OnComplete));
					}
					yield return StartCoroutine(_lastPvpPlayed.CallLevelAnimation(LevelData.LevelEvent.OnLock));
					yield return StartCoroutine(_currentLevelData.CallLevelAnimation(LevelData.LevelEvent.OnUnlock));
				} else {
					// On a return to an already unlocked PVP level, only the points from the last
					// match are added to the segment.
					if(_lastScore > 0) {
						yield return StartCoroutine(_currentSegmentChache.IncrementPointsCoroutine(_lastScore, null));
					}
				}
			}
			if(_currentLevelData.GetLevelType() == GameLevelDataModel.BattleType.Boss && !_isFirstTimeMap && _isFirstTimeLevel) {
				yield return StartCoroutine(_currentSegmentChache.IncrementPointsCoroutine(_lastScore, null));
				yield return StartCoroutine(_currentLevelData.CallLevelAnimation(LevelData.LevelEvent.OnUnlock));
			}
			// Every current level ends with its current-level animation, after any unlock above.
			yield return StartCoroutine(_currentLevelData.CallLevelAnimation(LevelData.LevelEvent.OnCurrentLevel));
		}
		// Cleared after the first run so the next map load does not replay the unlock transition.
		// The match points are zeroed so a later Init reads zero instead of the same score.
		UserProfileManager.instance.UserProfile.mapLevelState.isLevelFirstUnlock = false;
		UserProfileManager.instance.UserProfile.mapLevelState.isMapFirstUnlock = false;
		if(_lastScore > 0 && MatchManager.instance.matchRoundResult != null) {
			MatchManager.instance.matchRoundResult.playerMatchPoints = 0;
		}
		if(_currentAvatarChache != null) {
			_currentAvatarChache.gameObject.SetActive(true);
			_currentAvatarChache.gameObject.SetLayerRecursively((int)Layers.UI);
			// Started without waiting, so this coroutine ends while the avatar is still animating.
			StartCoroutine(_currentAvatarChache.Animate());
		}
	}

	public void SetFirstLevel(Transform firstLevel) {
		_segmentFirstPoint = firstLevel;
	}
}
