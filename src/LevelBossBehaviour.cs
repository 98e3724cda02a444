/*
 * Drives the map marker of a boss level. Init stores the level's data and sets sprites, cage,
 * stars and collider to match its State. Later calls either stage the marker for an animated
 * transition through the SetAs methods or play one through HasToAnimate. Sprites are picked by
 * name from their tk2d collections, and the boss type and reward ID are used directly as sprite
 * names. The collider is off for locked, unlocked and staged markers. It is turned back on by the
 * unlock animation and after the completion stars.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;

public class LevelBossBehaviour : MonoBehaviour {
	public string ID;

	[SerializeField] private tk2dSprite _baseImage;
	[SerializeField] private GameObject _cageImage;
	[SerializeField] private tk2dSprite _holdedRewardImage;
	[SerializeField] private tk2dSprite _bossImage;
	[SerializeField] private tk2dSprite _rewardImage;
	[SerializeField] private tk2dTextMesh _levelNumber;
	[SerializeField] private GameObject[] _starsArray;
	[SerializeField] private BigstarAnim _starAnim;
	[SerializeField] private tk2dSpriteAnimator _bossAnimation;
	[SerializeField] private tk2dSpriteAnimator _baseAnimation;

	[SerializeField]
	private AudioClip _oneStarWinBoss;

	[SerializeField]
	private AudioClip _twoStarWinBoss;

	[SerializeField]
	private AudioClip _threeStarWinBoss;

	private LevelData.State _state;
	private tk2dSpriteCollectionData _uiRewardCollection;
	private int _score;
	private string _levelNum;
	private string _rewardID;
	private string _bossType;
	private float _targetScale;
	private float _scaleTime = 0.3f;

	/// <summary>
	/// The reward collection must be assigned before SetState, because the Lock and CurrentPosition
	/// branches look up the reward sprite by _rewardID in that collection. bossType becomes its
	/// enum name, which SetBossImage uses as the sprite name.
	/// </summary>
	public void Init(string id, int score, LevelData.State state, int lvlNum, string rewardID, GameLevelDataModel.BossType bossType, tk2dSpriteCollectionData rewardCollection) {
		ID = id;
		_score = score;
		_state = state;
		_levelNum = lvlNum.ToString();
		_rewardID = rewardID;
		_bossType = bossType.ToString();
		_uiRewardCollection = rewardCollection;
		ProcessRewardCollection();
		SetState();
	}

	//Metodo para la animacion del nivel Previo
	public void SetAsPreviousLevelToBeAnimated() {
		_bossImage.renderer.enabled = false;
		_rewardImage.renderer.enabled = false;
		gameObject.collider.enabled = false;

		SetBaseCompleteImage();
		SetLevelNumber();

		SetStars(false);
	}

	//Metodo para la animacion del nivel Actual
	public void SetAsCurrentLevelToBeAnimated() {
		SetRewardImage();
		_cageImage.SetChildrenActiveRecursively(false);
		_bossImage.renderer.enabled = false;
		gameObject.collider.enabled = false;
		_levelNumber.renderer.enabled = false;
		SetRewardImage();
		SetBaseNoCompleteImage();
	}

	//Metodo para la animacion del nivel Siguiente
	public void SetAsNextLevelToBeAnimated() {

	}

	/// <summary>
	/// Events with no case here, OnLock and OnNoComplete, end the coroutine at once without any
	/// change.
	/// </summary>
	public IEnumerator HasToAnimate(LevelData.LevelEvent anim) {
		switch(anim) {
			case LevelData.LevelEvent.OnUnlock:
				yield return StartCoroutine(AnimateOnUnlock());
				break;
			case LevelData.LevelEvent.OnTouch:
				yield return StartCoroutine(AnimateOnTouch());
				break;
			case LevelData.LevelEvent.OnRelease:
				yield return StartCoroutine(AnimateOnTouchRelease());
				break;
			case LevelData.LevelEvent.OnCurrentLevel:
				yield return StartCoroutine(AnimateOnCurrentLevel());
				break;
			case LevelData.LevelEvent.OnComplete:
				yield return StartCoroutine(AnimateOnComplete());
				break;
		}
	}

	private IEnumerator AnimateOnUnlock() {

		_bossAnimation.gameObject.SetActive(true);
		_bossAnimation.Play();
		SetBaseCurrentImage();
		_rewardImage.gameObject.SetActive(false);
		_bossImage.renderer.enabled = true;
		_cageImage.SetChildrenActiveRecursively(true);
		_levelNumber.renderer.enabled = true;
		gameObject.collider.enabled = true;

		// yield return 0 waits one frame, so this polls every frame until the appear clip
		// finishes. It then hides the animator's object to leave the static boss sprite.
		while(_bossAnimation.IsPlaying("Map_BossAppears")) {
			yield return 0;
		}

		_bossAnimation.gameObject.SetActive(false);
		yield return 1;
	}

	public IEnumerator AnimateOnTouch() {
		// The target must be set before OnTouchSequence, which reads it when building the tween.
		// The coroutine does not wait for the tween to end.
		_targetScale = 1.25f;
		OnTouchSequence().Play();
		yield return 1;
	}

	public IEnumerator AnimateOnTouchRelease() {
		_targetScale = 1.0f;
		OnTouchSequence().Play();
		yield return 1;
	}

	private IEnumerator AnimateOnCurrentLevel() {
		_baseAnimation.gameObject.SetActive(true);
		_baseAnimation.Play();
		yield return 1;
	}

	private IEnumerator AnimateOnComplete() {
		yield return new WaitForSeconds(0.5f);
		_starAnim.gameObject.SetActive(true);

		// Clamping keeps the loop inside the three sounds and star slots. For example, a score of
		// 5 plays three stars and a negative score plays none, and _starsArray needs at least that
		// many entries.
		int score = Mathf.Clamp(_score, 0, 3);

		for(int i = 0; i < score; ++i) {
			switch(i) {
			case 0:
				_starAnim._currentSound = _oneStarWinBoss;
				break;
			case 1:
				_starAnim._currentSound = _twoStarWinBoss;
				break;
			case 2:
				_starAnim._currentSound = _threeStarWinBoss;
				break;
			}
			// Each star waits for the previous star's animation, and the sound for star i is set
			// just before it. The first star plays the one-star clip, the second the two-star
			// clip.
			yield return StartCoroutine(_starAnim.AnimationCoroutine( _starsArray[i] ));
		}
		// Touches are allowed again only once every star has played.
		gameObject.collider.enabled = true;
	}

	private Sequence OnTouchSequence() {
		SequenceParms parms = new SequenceParms();
		Sequence seq = new Sequence( parms );
		// Tweens the uniform local scale over _scaleTime with an elastic ease, so a target of 1.25
		// ends at (1.25, 1.25, 1.25).
		seq.Append(HOTween.To(gameObject.transform, _scaleTime, new TweenParms().Prop("localScale", Vector3.one * _targetScale).Ease(EaseType.EaseOutElastic)));
		return seq;
	}

	private void SetState() {
		switch(_state) {
			// Locked and unlocked markers both keep the collider off; only CurrentPosition and
			// Complete accept touches.
			case LevelData.State.Lock:
				SetBaseNoCompleteImage();
			    SetRewardImage();
				gameObject.collider.enabled = false;
				break;
			case LevelData.State.Unlock:
				SetBaseNoCompleteImage();
				_rewardImage.renderer.enabled = true;
				gameObject.collider.enabled = false;
				break;
			case LevelData.State.CurrentPosition:
				SetHoldedRewardImage();
				SetBossImage();
				SetBaseCurrentImage();
				SetLevelNumber();
				_cageImage.SetChildrenActiveRecursively(true);
				_rewardImage.renderer.enabled = false;
				_bossImage.renderer.enabled = true;
				gameObject.collider.enabled = true;
				break;
			case LevelData.State.Complete:
				_bossImage.renderer.enabled = false;
				_rewardImage.renderer.enabled = false;
				gameObject.collider.enabled = true;
			    SetBaseCompleteImage();
				SetLevelNumber();
			    SetStars(true);
				break;
		}
	}

	private void ProcessRewardCollection() {
		_rewardImage.Collection = _uiRewardCollection;
		_holdedRewardImage.Collection = _uiRewardCollection;
	}

	private void SetLevelNumber() {
		_levelNumber.renderer.enabled = true;
		_levelNumber.text = _levelNum;
		_levelNumber.Commit();
	}

	private void SetStars(bool OnOff) {
		// Only the first clamped-score stars are toggled; the rest keep whatever active state they
		// had.
		int score = Mathf.Clamp(_score, 0, 3);
		for(int i = 0; i < score; ++i) {
			_starsArray[i].gameObject.SetActive(OnOff);
		}
	}

	private void SetBaseNoCompleteImage() {
		string spriteName = "MapUI_PvpButton_Bottom";
		int spriteid = _baseImage.GetSpriteIdByName(spriteName);
		_baseImage.spriteId = spriteid;
	}

	private void SetBaseCompleteImage() {
		string spriteName = "MapUI_BossStage_Complete";
		int spriteid = _baseImage.GetSpriteIdByName(spriteName);
		_baseImage.spriteId = spriteid;
	}

	private void SetBaseCurrentImage() {
		string spriteName = "MapUI_Stage";
		int spriteid = _baseImage.GetSpriteIdByName(spriteName);
		_baseImage.spriteId = spriteid;
	}

	private void SetBossImage() {
		int spriteid = _bossImage.GetSpriteIdByName(_bossType);
		_bossImage.spriteId = spriteid;
		_bossImage.renderer.enabled = true;
	}

	private void SetRewardImage() {
		int spriteId = _rewardImage.GetSpriteIdByName(_rewardID);
		_rewardImage.spriteId = spriteId;
		_rewardImage.renderer.enabled = true;
	}

	private void SetHoldedRewardImage() {
		int spriteId = _holdedRewardImage.GetSpriteIdByName(_rewardID);
		_holdedRewardImage.spriteId = spriteId;
	}

}
