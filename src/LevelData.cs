/*
 * Holds one map level's ID, number, score and state and forwards work to the boss or PVP behaviour
 * on the same GameObject, chosen by _levelType. The caller sets the level type, and for an
 * unlocked level the player history, before Init, since Init switches on the type and reads the
 * history score. Init derives the State and initialises the matching behaviour. Later
 * SetAnimationTurn and CallLevelAnimation go to that same behaviour.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class LevelData : MonoBehaviour {
	public enum LevelEvent { OnLock, OnUnlock, OnTouch, OnRelease, OnCurrentLevel, OnComplete, OnNoComplete }
	public enum MustAnimate { Current, Next, Previous }
	public enum State { Lock, Unlock, CurrentPosition, Complete }

	private string ID;
	private int LevelNumber;
	private int LevelScore;
	private int LevelMaxScore;
	private State LevelState;
	public bool _isLevelUnlock = true;

	private GameLevelHistory _playerLevel;

	public GameLevelDataModel.BattleType _levelType; 

	private LevelBossBehaviour _BossBehaviourInstance;
	private LevelPvpBehaviour  _PvpBehaviourInstance;

	public string GetLevelID() {
		return ID;
	}

	public int GetLevelScore() {
		return LevelScore;
	}

	public int GetLevelMaxScore() {
		return LevelMaxScore;
	}

	public State GetLevelState() {
		return LevelState;
	}

	public GameLevelDataModel.BattleType GetLevelType() {
		return _levelType;
	}

	/// <summary>
	/// Level types other than PVP and Boss fall through, ending the coroutine without animating.
	/// </summary>
	public IEnumerator CallLevelAnimation(LevelEvent animationEvent) {
		switch(_levelType) {
			case GameLevelDataModel.BattleType.PVP:
				yield return StartCoroutine(_PvpBehaviourInstance.HasToAnimate(animationEvent));
				break;
			case GameLevelDataModel.BattleType.Boss:
				yield return StartCoroutine(_BossBehaviourInstance.HasToAnimate(animationEvent));
				break;
		}
	}

	public void SetLevelType(GameLevelDataModel.BattleType battleType) {
		_levelType = battleType;
	}

	public void Init(VisualLevelBehaviour visualLevel, bool isCurrent, bool isLocked, tk2dSpriteCollectionData uiSprite = null) {
		// Once the game is completed, no level is treated as current, so each level takes its
		// state from its score instead.
		if(isCurrent && Prime31.Singleton<UserProfileManager>.instance.UserProfile.isGameCompleted) {
			isCurrent = false;
		}
		ID = visualLevel.GameLevelID;
		LevelNumber = CacheManager.gameLevelDM[ID].gameLevelNo;
		LevelMaxScore = CacheManager.gameLevelDM[ID].pointToComplete;
		// Locked levels have no history entry, so LevelScore keeps its default of 0.
		if(!isLocked) {
			LevelScore = _playerLevel.score;
		}
		switch(_levelType) {
			case GameLevelDataModel.BattleType.PVP:
				LevelState = GenerateLevelPvpState(LevelScore, LevelMaxScore, isCurrent, isLocked);
				_PvpBehaviourInstance = gameObject.GetComponent<LevelPvpBehaviour>();
				_PvpBehaviourInstance.Init(ID, LevelScore, LevelState, LevelNumber, LevelMaxScore);
			break;
			case GameLevelDataModel.BattleType.Boss:
				LevelState = GenerateLevelBossState(LevelScore, isCurrent, isLocked);
				// The reward sprite name comes from the gift linked to the level, and uiSprite is
				// used only on this boss path.
				string rewardID = CacheManager.giftDm[CacheManager.gameLevelDM[ID].giftId].objectId;
				GameLevelDataModel.BossType type = CacheManager.gameLevelDM[ID].bossType;
				_BossBehaviourInstance = gameObject.GetComponent<LevelBossBehaviour>();
				_BossBehaviourInstance.Init(ID, LevelScore, LevelState, LevelNumber, rewardID, type, uiSprite);
				break;
		}
	}

	private LevelData.State GenerateLevelBossState(int score, bool isCurrent, bool isLocked) {
		// Lock outranks current, which outranks score. Any score above zero counts as complete, so
		// a boss beaten with 1 point shows as Complete.
		if(isLocked) { return LevelData.State.Lock; }
		
		if(isCurrent) { return LevelData.State.CurrentPosition; }
		
		if(score > 0) { return LevelData.State.Complete; }

		return LevelData.State.Unlock;
	}

	private LevelData.State GenerateLevelPvpState(int score, int maxScore, bool isCurrent, bool isLocked) {
		if(isLocked) { return LevelData.State.Lock; }
		
		if(isCurrent) { return LevelData.State.CurrentPosition; }
		
		// A PVP level is complete only when its score reaches the level's points to complete: 7 of
		// 10 stays Unlock, and 10 of 10 is Complete.
		if(score >= maxScore) { return LevelData.State.Complete; }
		
		return LevelData.State.Unlock;
	}

	public void SetPlayerLevelData(GameLevelHistory playerLevel) {
		_playerLevel = playerLevel;
	}

	/// <summary>
	/// Needs Init first, since the behaviour instances are only looked up there.
	/// </summary>
	public void SetAnimationTurn(MustAnimate turn) {
		switch(_levelType) {
			case GameLevelDataModel.BattleType.PVP:
				CheckAnimationTurnToPvp(turn);
				break;
			case GameLevelDataModel.BattleType.Boss:
				CheckAnimationTurnToBoss(turn);
				break;
		}
	}

	private void CheckAnimationTurnToPvp(MustAnimate turn) {
		switch(turn) {
			case MustAnimate.Current:
				_PvpBehaviourInstance.SetAsCurrentLevelToBeAnimated();
				break;
			case MustAnimate.Previous:
				_PvpBehaviourInstance.SetAsPreviousLevelToBeAnimated();
				break;
			case MustAnimate.Next:
				_PvpBehaviourInstance.SetAsNextLevelToBeAnimated();
				break;
		}
	}

	private void CheckAnimationTurnToBoss(MustAnimate turn) {
		switch(turn) {
			case MustAnimate.Current:
				_BossBehaviourInstance.SetAsCurrentLevelToBeAnimated();
				break;
			case MustAnimate.Previous:
				_BossBehaviourInstance.SetAsPreviousLevelToBeAnimated();
				break;
			case MustAnimate.Next:
				_BossBehaviourInstance.SetAsNextLevelToBeAnimated();
				break;
		}
	}
}
