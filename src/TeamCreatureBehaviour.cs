/*
 * Drives a team slot creature. Init loads its animated prefab, places its collider by rarity and
 * starts an idle or win animation. While a drag is active, the creature follows the pointer with
 * its collider off and its balloon hidden; GoBackToOriginalPosition or MoveToSpecificPosition then
 * tween it back or to a new slot. Tapping toggles a balloon of actions. The feed action checks
 * next-level cost, level cap and food before opening the feed popup, whose callback runs the feed
 * and level-up animation and then the popup callback.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class TeamCreatureBehaviour : SwappingCreatureBehaviour
{
	[SerializeField]
	private GameObject _creatureGameObject;
	
	[SerializeField]
	private Creature2DProxy _creature;
	
	[SerializeField]
	private BalloonButtonsBehaviour _balloonButton;
	
	[SerializeField]
	private MixedAnimationPlayer _levelUpAnimation;
	
	[SerializeField]
	private tk2dButton _creatureButton;
	
	private AnimationPlayer _creatureAnimation;
	
	private Action _ballonPressCallback;
	private Action _popUpCallback;
	
	private int _battlePosition;
	
	private bool _isOriginalRotation = true;
	
	public Creature2DProxy Creature
	{
		get
		{
			return _creature;
		}
	}

	public Action BallonPressCallback
	{
		set
		{
			_ballonPressCallback = value;
		}
	}

	public Action PopUpCallback
	{
		set
		{
			_popUpCallback = value;
		}
	}

	public BalloonButtonsBehaviour BalloonButton 
	{ 
		get 
		{
			return _balloonButton;
		}
	}

	public int BattlePosition 
	{ 
		get 
		{
			return _battlePosition;
		}
		set 
		{
			_battlePosition = value;
		} 
	}

	public AnimationPlayer CreatureAnimation 
	{ 
		get 
		{
			return _creatureAnimation;
		}
		set 
		{
			_creatureAnimation = value;
		} 
	}

	public tk2dButton CreatureButton
	{ 
		get 
		{
			return _creatureButton;
		}
	}

	#region Unity Methods
	public override void Awake()
	{
		base.Awake();
		
		// Integer Range excludes the upper bound, so this picks 0 or 1. A 0 gives the alternate
		// rotation and clears _isOriginalRotation, which later chooses the collider and feed z
		// offsets.
		int rotationNumber = UnityEngine.Random.Range(0, 2);
		if (rotationNumber == 0)
		{
			_isOriginalRotation = false;
			_creature.gameObject.transform.localRotation = new Quaternion(0f, 180f, 0f, 0f);
		}
		else
		{
			_creature.gameObject.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		}
		
		_levelUpAnimation.gameObject.SetChildrenActiveRecursively(false);
	}
	
	public override void Update()
	{
		base.Update();

		MoveCreature();
	}

	private void MoveCreature()
	{	
		if (StartDrag)
		{
			// Only the first drag frame plays the pickup animation and sound; later frames keep
			// the flags set and follow the pointer.
			if (!IsSelected)
			{
				SwappingAnimation();
			}
			
			IsSelected = true;
			IsSwapping = true;
			
			_creature.collider.enabled = false;
			
			DisableBallonButton();
			
			Vector3 destinationPosition;
			
			if (Input.touchCount == 1)
			{
				destinationPosition = ViewCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
			} 
			else 
			{
				destinationPosition = ViewCamera.ScreenToWorldPoint(Input.mousePosition);
			}
			
			// The creature is drawn 60 units below the pointer, at a fixed z of -50.
			transform.position = new Vector3(destinationPosition.x, destinationPosition.y - 60f, -50f);
		}
		else
		{ 
			// On release only the animation and sound change. The creature stays where it was
			// dropped until a caller runs one of the position coroutines, and IsSwapping is not
			// cleared here.
			if (IsSelected)
			{
				BackToNormalAnimation();
				
				IsSelected = false;
			}
		}
	}
	#endregion
	
	public IEnumerator GoBackToOriginalPosition() 
	{
		// Polls finish each frame until the 0.2 second linear tween back to OriginalPosition
		// completes. Only then is the creature collider, which was disabled when the drag began,
		// turned back on.
		bool finish = false;
		
		SequenceParms sequenceParms = new SequenceParms().OnComplete(() => {
			_creature.collider.enabled = true;
			finish = true;

		});
		
		Sequence _seq = new Sequence(sequenceParms);
		
		_seq.Append(HOTween.To(transform, 
              				 0.2f,
              				 new TweenParms().Prop("position", OriginalPosition).Ease(EaseType.Linear)
              				 ));
		
		_seq.Play();
		
		while(!finish)
		{
			yield return 0;
		}
		
		yield return 1;
	}
	
	public IEnumerator MoveToSpecificPosition(Vector3 position)
	{
		bool finish = false;
		
		SequenceParms sequenceParms = new SequenceParms().OnComplete(() => {
			_creature.collider.enabled = true;
			// Storing the target as OriginalPosition makes a later GoBackToOriginalPosition return
			// to this new slot.
			OriginalPosition = position;

			finish = true;
		});
		
		Sequence _seq = new Sequence(sequenceParms);
		
		_seq.Append(HOTween.To(transform, 
		              		   0.2f,
		              		   new TweenParms().Prop("position", position).Ease(EaseType.Linear)
		              		   ));
		
		_seq.Play();

		while(!finish)
		{
			yield return 0;
		}
		
		yield return 1;		
	}
	
	public IEnumerator Init(UserCharacter userCharacter, bool firstInit = true)
	{
		// base. is needed because this class declares its own Enable method, which hides the
		// inherited member. Input is enabled only once the tutorial is done.
		base.Enable = TutorialState.IsDone;
		
		yield return StartCoroutine(base.Init(userCharacter));

		// Taken after base.Init and before the prefab loads, as the slot the creature returns to.
		OriginalPosition = transform.position;
		
		// The prefab name comes from the character id: id 12 loads Creature_12.prefab.
		yield return StartCoroutine(_creature.ChangeAssetCoroutine(string.Format("Creature_{0}.prefab", userCharacter.characterDM.id), userCharacter.characterDM.bundleId));
		
		_creatureAnimation = _creature.Prefab.GetComponent<AnimationPlayer>();
		
		int colliderPositionY = 0;
		
		// Collider height grows with rarity, from 50 for Common up to 80 for SuperRare; an
		// unlisted rarity leaves 0. The z is -50 for the original rotation and 50 otherwise, so a
		// flipped Rare creature gets center (0, 70, 50).
		switch (userCharacter.characterDM.rarity)
		{
			case CharacterDataModel.RarityType.Common:
				colliderPositionY = 50;
				break;
			case CharacterDataModel.RarityType.Uncommon:
				colliderPositionY = 60;
				break;
			case CharacterDataModel.RarityType.Rare:
				colliderPositionY = 70;
				break;
			case CharacterDataModel.RarityType.SuperRare:
				colliderPositionY = 80;
				break;
		}
		
		int colliderPositionZ = 50;
		
		if (_isOriginalRotation)
		{
			colliderPositionZ = -50;
		}
		
		_creature.GetComponent<BoxCollider>().center = new Vector3(0, colliderPositionY, colliderPositionZ);
		
		// A first init starts the looping idle at a random time between 0 and 3.55, so several
		// creatures do not move in step; later inits play Win once before idling.
		if (firstInit)
		{
			_creatureAnimation.PlayAnimation("Idle", true);
			
			tk2dSpineAnimation anim = _creature.GetComponentInChildren<tk2dSpineAnimation>();
			if (anim.state != null)
			{
				anim.state.Time = UnityEngine.Random.Range(0f, 3.55f);
			}
		}
		else
		{
			yield return StartCoroutine(_creatureAnimation.PlayAnimationCoroutine("Win"));
			_creatureAnimation.PlayAnimation("Idle", true);
		}
	}

	/// <summary>
	/// The same camera goes to the balloon's own buttons, to the balloon button and to the creature
	/// button, so taps on each are tested against it.
	/// </summary>
	public void SetCamera(Camera camera)
	{
		_balloonButton.SetButtonsCamera(camera);
		
		tk2dButton balloonButton = _balloonButton.GetComponent<tk2dButton>();
		balloonButton.viewCamera = camera;
		
		tk2dButton creatureButton = _creature.GetComponent<tk2dButton>();
		creatureButton.viewCamera = camera;
	}
	
	private void BallonButtonStats()
	{	
		PopupManager.ShowPopup(PopupDataModel.GachaResult(true, 
		                                                  _characterInstance.characterDM.id, 
		                                                  _characterInstance.id, 
		                                                  GachaResultPopUpController.SetByScene.Inventory, null, null, null, true), 
		                       SceneTransitionManager.Scene.GachaResultPopUpScene);	
	}
	
	private void BallonButtonFeed()
	{
		StartCoroutine(BallonButtonFeedCoroutine());
	}

	private IEnumerator BallonButtonFeedCoroutine()
	{
		bool haveCost = false;
		bool haveLevelGrowth = false;
		int cost = 0;
		int levelGrowth = 0;
		
		// Both curve lookups ask for next-level values and answer through callbacks; the loop
		// below waits until both have answered. The results are also stored on the character.
		DataModelQueue.GetCharacterCurveValue<CharacterLevelDataModel>(_characterInstance.characterDM.keyGrowthCurve, _characterInstance.level + 1, (CharacterLevelDataModel characterLevelDataModel) => 
		{
			cost = characterLevelDataModel.exp;
			_characterInstance.cost = cost;
			haveCost = true;
		});
		
		DataModelQueue.GetCharacterCurveValue<CharacterGrowthCurveDataModel>(_characterInstance.characterDM.keyGrowthCurve, _characterInstance.level + 1, (CharacterGrowthCurveDataModel characterGrowthCurveDataModel) => 
		{
			levelGrowth = Convert.ToInt16(characterGrowthCurveDataModel.val);
			_characterInstance.levelGrowth = levelGrowth;
			haveLevelGrowth = true;
		});		
		
		while (!haveCost || !haveLevelGrowth)
		{
			yield return 0;
		}
		
		CharacterDataModel charDm = _characterInstance.characterDM;
		// The max-level check runs only after both lookups return. A character at level 10 with
		// max 10 asks for level 11 values and then gets the max-level popup.
		if (_characterInstance.level+1 > charDm.maxLevel)
		{
			PopupManager.ShowPopup(PopupDataModel.One(GetText("ui_title_max_level"), GetText("ui_body_max_level"), GetText("ui_ok"), null));
			
			yield break;
		}
			
		// Without enough food, a cancel/ok popup is shown whose action opens the food currency
		// popup. Otherwise the feed popup is shown, and FeedCallback runs the animation.
		if (!IAPManager.HaveEnoughCurrency(cost, PurchaseCurrency.Food))
		{
			PopupManager.ShowPopup(PopupDataModel.CancelOk(GetText("ui_title_notification"), 
				GetText("ui_body_not_enough_resources"), 
				() => {
					PopupDataModel.ShowCurrencyPopup(ShopDataModel.ShopItemType.Food);
				}));
				
			yield break;
		}
		
		PopupManager.ShowPopup(
			PopupDataModel.Feed(_characterInstance, FeedCallback, null), 
			SceneTransitionManager.Scene.FeedPopupScene);	
	}
	
	private void BallonButtonLevelUp()
	{
	}

	private void ClickCharacter()
	{
		AudioManager.instance.PlaySfx(GetSound("AudioLaugh"));
		
		// When the balloon is open, a tap closes it, first disabling its feed button if the
		// character is at max level. When the balloon is closed, it opens only if no swap is under
		// way.
		if (_balloonButton.ButtonState ==  BalloonButtonsBehaviour.State.Show)
		{
			if (_characterInstance.HasTheMaxLevel())
			{
				_balloonButton.Tkd2Button(BalloonButtonsBehaviour.ButtonPosition.Feed).Enabled(false);
			}
			
			_balloonButton.Hide();
		}
		else if (!IsSwapping)
		{
			_balloonButton.Show();

			AudioManager.instance.PlaySfx(GetSound("AudioButtonsOpen"));
			
			StartCoroutine(ClickCharacterAnimation());
		}
	}

	private IEnumerator ClickCharacterAnimation()
	{
		yield return StartCoroutine(_creatureAnimation.PlayAnimationCoroutine("Poke"));
		
		// Idle is restored only if no drag began during the poke, so the pickup animation is not
		// replaced.
		if (!IsSwapping)
		{
			_creatureAnimation.PlayAnimation("Idle", true);
		}
	}

	private void DisableBallonButton()
	{
		if (_balloonButton.ButtonState == BalloonButtonsBehaviour.State.Show)
		{
			_balloonButton.Hide();
		}
	}

	private IEnumerator FeedAnimation(int nextPower)
	{
		// Waits for any other input block to end before taking it. The block is released just
		// before the popup callback, which must be set.
		while (UIBlocker.IsBlockingInput())
		{
			yield return 0;
		}
		
		UIBlocker.StartBlockingInput();
		
		// The feed animation runs alongside the level-up effect; it is not awaited here but polled
		// after the effect ends.
		StartCoroutine(_creatureAnimation.PlayAnimationCoroutine("Feed"));
		AudioManager.instance.PlaySfx(GetSound("AudioFeed"));
		_levelUpAnimation.gameObject.SetChildrenActiveRecursively(true);

		// While rarity and power are hidden, the prefab is pushed to local z -50 for the original
		// rotation or 50 otherwise; both are restored after the Win animation.
		int rotationValue = _isOriginalRotation ? -1 : 1;

		Vector3 originalPositionCreature = _creature.Prefab.gameObject.transform.localPosition;
		_creature.Prefab.gameObject.transform.localPosition = new Vector3(originalPositionCreature.x, originalPositionCreature.y, rotationValue * 50);

		RaritySprite.gameObject.SetActive(false);
		PowerText.gameObject.SetActive(false);
		
		yield return StartCoroutine(_levelUpAnimation.StartAnimationCoroutine());
		
		_levelUpAnimation.gameObject.SetChildrenActiveRecursively(false);

		while (!_creatureAnimation.IsAnimationComplete())
		{
			yield return 0;
		}
		
		yield return StartCoroutine(_creatureAnimation.PlayAnimationCoroutine("Win"));
		
		_creature.Prefab.gameObject.transform.localPosition = originalPositionCreature;
		
		RaritySprite.gameObject.SetActive(true);
		PowerText.gameObject.SetActive(true);
		_creatureAnimation.PlayAnimation("Idle", true);
		
		// The new power is shown only after all animations have finished.
		SetPower(nextPower);
		
		if (!TutorialState.IsDone)
		{
			TutorialState.FinishStep = true;
		}
		
		UIBlocker.StopBlockingInput();
		
		_popUpCallback();
	}
	
	public void SwappingAnimation()
	{
		_creatureAnimation.PlayAnimation("Pickup", true);
		AudioManager.instance.PlaySfx(GetSound("PickUp"));
	}

	public void BackToNormalAnimation()
	{
		_creatureAnimation.PlayAnimation("Idle", true);
		AudioManager.instance.PlaySfx(GetSound("PutDown"));
	}
	
	private void FeedCallback(int cost, int nextPower)
	{
		StartCoroutine(FeedAnimation(nextPower));
	}

	public void Enable(bool enable)
	{
		EnableCreatureCollider(enable);
		EnableBallonCollider(enable);
	}
	
	public void EnableCreatureCollider(bool enable)
	{
		// Uses the first collider found on this object or its children, and does nothing if there
		// is none.
		Collider collider = GetComponentInChildren<Collider>();
		
		if (collider != null)
		{
			collider.enabled = enable;
		}
	}
	
	public void EnableBallonCollider(bool enable)
	{
		Collider collider = _balloonButton.GetComponent<Collider>();
		
		if (collider != null)
		{
			collider.enabled = enable;
		}
	}
	
	/// <summary>
	/// Toggles the creature, the rarity sprite and the balloon; the power text is left as it is.
	/// </summary>
	public void Visible(bool isVisible)
	{
		_creature.gameObject.SetActive(isVisible);
		RaritySprite.gameObject.SetActive(isVisible);
		_balloonButton.gameObject.SetActive(isVisible);
	}
}
