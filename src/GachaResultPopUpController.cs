/*
 * Shows one character in a result popup and offers actions on it that depend on the scene. Awake
 * reads the popup's Model, blanks the number texts and hides the button bar. Start fills the
 * localized strings and runs ConfigureCoroutine, which gets the character definition from
 * CacheManager or fetches it, then chooses panels, buttons and numbers from Model.scene. That
 * coroutine runs again whenever SessionManager.DataModelUpdate fires, until OnDestroy
 * unsubscribes. The Keep, recycle and dismiss handlers close the popup; during the tutorial the
 * black layer methods cover the screen, re-enable Keep and point an arrow at it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaResultPopUpController : PopupController
{
	/// <summary>
	/// Input for the popup, read in Awake from the base model; characterId selects the definition
	/// and instanceId the owned copy in the user's characterInventory.
	/// </summary>
	public class Model : PopupDataModel
	{
		public string characterId;

		public string instanceId;

		public bool isPlayFadeOut;

		/// <summary>
		/// Chooses the layout branch in ConfigureCoroutine and whether the back button does
		/// anything.
		/// </summary>
		public GachaResultPopUpController.SetByScene scene;

		public Action keepCB;

		public Action recycleCB;

		/// <summary>
		/// Invoked by CallDismissCB once the closing fade has ended; may be null, in which case
		/// nothing is called.
		/// </summary>
		public Action dismissCB;
	}

	public enum SetByScene
	{
		Shop,
		Inventory,
		Collection,
		BossBattle,
		Tutorial
	}

	[SerializeField]
	private Camera _camera;

	[SerializeField]
	private GameObject _middleCenterGameObject;

	[SerializeField]
	private GameObject _character;

	[SerializeField]
	private tk2dTextMesh _characterName;

	[SerializeField]
	private tk2dSprite _type;

	[SerializeField]
	private tk2dSprite _rarity;

	[SerializeField]
	private tk2dSprite _rarityTop;

	[SerializeField]
	private tk2dTextMesh _powerNum;

	[SerializeField]
	private tk2dTextMesh _skillTitle;

	[SerializeField]
	private tk2dTextMesh _skillText;

	[SerializeField]
	private tk2dSprite _foodIcon;

	[SerializeField]
	private tk2dTextMesh _valueNum;

	[SerializeField]
	private tk2dTextMesh _topPowerNum;

	[SerializeField]
	private tk2dTextMesh _rescuedText;

	[SerializeField]
	private GameObject _Buttons;

	[SerializeField]
	private GameObject _CloseButton;

	[SerializeField]
	private GameObject _topPowerObject;

	[SerializeField]
	private GameObject _OkButton;

	[SerializeField]
	private RaritySlotBehaviour _raritySlotBehaviour;

	[SerializeField]
	private GameObject _KeepButton;

	[SerializeField]
	private GameObject _RecycleButton;

	[SerializeField]
	private BlackLayer _blackLayer;

	[SerializeField]
	private GameObject _tutorialArrow;

	private bool _isDestroyed;

	private CharacterDataModel _characterDm;

	private UserCharacter _characterInstance;

	private GachaResultPopUpController.Model _localModel;

	/// <summary>
	/// Handle returned by ShowLoadingPopup and cleared in ConfigureCoroutine once the definition is
	/// available.
	/// </summary>
	private int loadingId;

	private BlackLayer _blayerInstance;

	private GameObject _arrowInstance;

	private AudioClip _audioNewThingie;

	private AudioClip _audioTada;

	private AudioClip _blenderSound;

	private Dictionary<string, string> _textStrings;

	protected override void Awake()
	{
		base.Awake();
		// Every later method reads _localModel, so it is set first; a base model of another type
		// would leave it null.
		this._localModel = (base.model as GachaResultPopUpController.Model);
		if (this._localModel.scene == GachaResultPopUpController.SetByScene.Shop)
		{
			// Parks the panel away from the origin while the Shop layout is built;
			// ConfigureCoroutine moves it back to zero once filled.
			this._middleCenterGameObject.transform.localPosition = new Vector3(2000f, 2000f, 0f);
		}
		this._audioNewThingie = (Resources.Load(ResourcesPath.SfxNewThingie, typeof(AudioClip)) as AudioClip);
		this._audioTada = (Resources.Load(ResourcesPath.SfxTaDa, typeof(AudioClip)) as AudioClip);
		this._blenderSound = (Resources.Load(ResourcesPath.SfxBlenderShort, typeof(AudioClip)) as AudioClip);
		this._powerNum.text = string.Empty;
		this._powerNum.Commit();
		this._skillTitle.text = string.Empty;
		this._skillTitle.Commit();
		this._skillText.text = string.Empty;
		this._skillText.Commit();
		this._valueNum.text = string.Empty;
		this._valueNum.Commit();
		this._topPowerNum.text = string.Empty;
		this._topPowerNum.Commit();
		// The button bar stays hidden until ConfigureCoroutine decides, and only the Shop branch
		// shows it.
		this.ShowButtons(false);
	}

	protected override IEnumerator Start()
	{
		this._textStrings = new Dictionary<string, string>();
		// Must run before ConfigureCoroutine because SetRescuedText reads the cached rescued
		// string; Add throws on a repeated key, so this runs once per instance.
		this.OnLocalize();
		base.StartCoroutine(this.ConfigureCoroutine());
		// Each data-model update rebuilds the popup through Configure; OnDestroy removes this
		// handler again.
		SessionManager.DataModelUpdate += new Action(this.Configure);
		yield return base.StartCoroutine(base.Start());
		yield break;
	}

	public override void OnBackButton()
	{
		// In the Shop scene the close button is hidden and back does nothing, so the result has to
		// be kept or recycled.
		if (this._localModel.scene != GachaResultPopUpController.SetByScene.Shop)
		{
			this.OnDismissButton();
		}
	}

	private void OnLocalize()
	{
		this._textStrings.Add("ui_title_recycle", Singleton<LocalizationManager>.instance.Get("ui_title_recycle"));
		this._textStrings.Add("ui_body_food_credits", Singleton<LocalizationManager>.instance.Get("ui_body_food_credits", new object[]
		{
			"foodAmount"
		}));
		this._textStrings.Add("ui_thingie_rescued", Singleton<LocalizationManager>.instance.Get("ui_thingie_rescued"));
	}

	private void Configure()
	{
		base.StartCoroutine(this.ConfigureCoroutine());
	}

	protected IEnumerator ConfigureCoroutine()
	{
		// Set either at once from the cache or later by the fetch callback; the loop below polls
		// it once per frame.
		bool hasCharacter = false;
		string characterId = this._localModel.characterId;
		if (CacheManager.characterDM.ContainsKey(characterId))
		{
			this._characterDm = CacheManager.characterDM[characterId];
			hasCharacter = true;
		}
		else
		{
			this.loadingId = LoadingPopupManager.ShowLoadingPopup(0f, LoadingPopupManager.LoadingType.transparent);
			// The response is added to the cache only if that id has not been stored in the
			// meantime.
			DataModelQueue.GetSingle<CharacterDataModel>(characterId, delegate(CharacterDataModel response)
			{
				if (!CacheManager.characterDM.ContainsKey(response.id))
				{
					CacheManager.characterDM.Add(response.id, response);
				}
				this._characterDm = response;
				hasCharacter = true;
			});
		}
		while (!hasCharacter)
		{
			yield return 0;
		}
		// Uses whatever loadingId holds; this coroutine only assigns it on the fetch path.
		LoadingPopupManager.ClearLoadingPopup(this.loadingId);
		// Collection has no owned copy, so its value comes from the definition's power; Shop,
		// Inventory, BossBattle and Tutorial read the owned instance through UseInstance.
		switch (this._localModel.scene)
		{
		case GachaResultPopUpController.SetByScene.Shop:
			this.ShowButtons(true);
			this.DisableCloseButton();
			this.UseInstance();
			this.SetInstanceValueNumber();
			this.SetMaxPowerNumber();
			break;
		case GachaResultPopUpController.SetByScene.Collection:
			this.ShowButtons(false);
			this.DisableTopPower();
			this.SetDefinitionValueNumber();
			this.SetMaxPowerNumber();
			break;
		case GachaResultPopUpController.SetByScene.Inventory:
			this.ShowButtons(false);
			this.UseInstance();
			this.SetPowerNumber();
			this.SetInstanceValueNumber();
			this.SetMaxPowerNumber();
			// Viewing an owned character from the inventory clears its new flag in the profile;
			// this relies on UseInstance having set _characterInstance.
			Singleton<UserProfileManager>.instance.UserProfile.characterInventory[this._characterInstance.id].isNew = false;
			break;
		case GachaResultPopUpController.SetByScene.BossBattle:
			this.ShowButtons(false);
			this.EnableOkButton();
			this.DisableCloseButton();
			this.UseInstance();
			this.SetInstanceValueNumber();
			this.SetMaxPowerNumber();
			this.SetInstanceValueNumber();
			this.SetPowerNumber();
			this.SetRescuedText();
			break;
		case GachaResultPopUpController.SetByScene.Tutorial:
			this.ShowButtons(false);
			this.DisableTopPower();
			this.UseInstance();
			this.SetInstanceValueNumber();
			this.SetMaxPowerNumber();
			break;
		}
		// The creature image loads in its own coroutine, so the texts below are set without
		// waiting for it.
		base.StartCoroutine(this.SetCharacterImage());
		this.SetTypeImage();
		this.SetRarityImage();
		this.SetCharacterName();
		this.SetSkillName();
		this.SetSkillText();
		if (this._localModel.scene == GachaResultPopUpController.SetByScene.Shop)
		{
			this._middleCenterGameObject.transform.localPosition = Vector3.zero;
		}
		// Until the tutorial is done both action buttons ignore taps;
		// InstantiateBlackscreenCoroutine re-enables Keep.
		if (!TutorialState.IsDone)
		{
			this._RecycleButton.collider.enabled = false;
			this._KeepButton.collider.enabled = false;
		}
		yield break;
	}

	/// <summary>
	/// When instanceId is not in the inventory, _characterInstance keeps its previous value, and
	/// SetPowerNumber reads it either way.
	/// </summary>
	private void UseInstance()
	{
		if (Singleton<UserProfileManager>.instance.UserProfile.characterInventory.ContainsKey(this._localModel.instanceId))
		{
			this._characterInstance = Singleton<UserProfileManager>.instance.UserProfile.characterInventory[this._localModel.instanceId];
		}
		this.SetPowerNumber();
	}

	private void ShowButtons(bool show = true)
	{
		this._Buttons.SetActive(show);
	}

	private void DisableCloseButton()
	{
		this._CloseButton.SetActive(false);
	}

	private void DisableTopPower()
	{
		this._topPowerObject.SetActive(false);
	}

	private void EnableOkButton()
	{
		this._OkButton.SetActive(true);
	}

	private void SetTypeImage()
	{
		CharacterDataModel.Type type = this._characterDm.type;
		// Builds the sprite name from the element type, for example Toxic gives PuzzlePiece_TOX_0;
		// any other type uses the BIO sprite.
		string text = "PuzzlePiece_";
		switch (type)
		{
		case CharacterDataModel.Type.Biodegradable:
			text += "BIO_0";
			break;
		case CharacterDataModel.Type.Flammable:
			text += "FLA_0";
			break;
		case CharacterDataModel.Type.HighVoltage:
			text += "HIG_0";
			break;
		case CharacterDataModel.Type.Toxic:
			text += "TOX_0";
			break;
		case CharacterDataModel.Type.Waterproof:
			text += "WAT_0";
			break;
		default:
			text += "BIO_0";
			break;
		}
		int spriteIdByName = this._type.GetSpriteIdByName(text);
		this._type.spriteId = spriteIdByName;
	}

	private void SetRarityImage()
	{
		CharacterDataModel.RarityType rarity = this._characterDm.rarity;
		string raritySpriteName = "RarityIcon_";
		string powerSpriteName = "RarityIcon_Power";
		// SuperRare, for instance, yields RarityIcon_SuperRare and RarityIcon_PowerSuperRare; a
		// rarity outside these four keeps the bare prefixes.
		switch (rarity)
		{
		case CharacterDataModel.RarityType.Common:
			raritySpriteName += "Common";
			powerSpriteName += "Common";
			break;
		case CharacterDataModel.RarityType.Uncommon:
			raritySpriteName += "Uncommon";
			powerSpriteName += "Uncommon";
			break;
		case CharacterDataModel.RarityType.Rare:
			raritySpriteName += "Rare";
			powerSpriteName += "Rare";
			break;
		case CharacterDataModel.RarityType.SuperRare:
			raritySpriteName += "SuperRare";
			powerSpriteName += "SuperRare";
			break;
		}
		this._rarity.spriteId = this._rarity.GetSpriteIdByName(raritySpriteName);
		this._rarityTop.spriteId = this._rarity.GetSpriteIdByName(powerSpriteName);
	}

	private void SetCharacterName()
	{
		string name = this._characterDm.name;
		this._characterName.text = name;
		this._characterName.Commit();
	}

	private void SetMaxPowerNumber()
	{
		int maxPower = this._characterDm.maxPower;
		this._powerNum.text = maxPower.ToString();
		this._powerNum.Commit();
	}

	private void SetSkillName()
	{
		// A skillId1 of zero means no skill and leaves the title blank from Awake; otherwise the
		// skill is looked up in the cache by its id as a string.
		if (this._characterDm.skillId1 != 0)
		{
			string name = CacheManager.skillDM[this._characterDm.skillId1.ToString()].name;
			this._skillTitle.text = name;
			this._skillTitle.Commit();
		}
	}

	private void SetPowerNumber()
	{
		int power = this._characterInstance.power;
		this._topPowerNum.text = power.ToString();
		this._topPowerNum.Commit();
	}

	private void SetSkillText()
	{
		if (this._characterDm.skillId1 != 0)
		{
			string description = CacheManager.skillDM[this._characterDm.skillId1.ToString()].description;
			this._skillText.text = description;
			this._skillText.Commit();
		}
		else
		{
			// Without a skill the description object is hidden rather than left empty.
			this._skillText.gameObject.SetActive(false);
		}
	}

	private void SetInstanceValueNumber()
	{
		// The recycle value grows linearly with power: power 12, recycleGrowthPerPower 5 and
		// recycleBaseReturn 20 give 12*5+20 = 80.
		int num = this._characterInstance.power * CacheManager.constantsDM.recycleGrowthPerPower + CacheManager.constantsDM.recycleBaseReturn;
		this._valueNum.text = num.ToString();
		this._valueNum.Commit();
	}

	private void SetDefinitionValueNumber()
	{
		// Same formula as SetInstanceValueNumber but using the definition's power, for when no
		// owned instance exists.
		int num = this._characterDm.power * CacheManager.constantsDM.recycleGrowthPerPower + CacheManager.constantsDM.recycleBaseReturn;
		this._valueNum.text = num.ToString();
		this._valueNum.Commit();
	}

	private void SetRescuedText()
	{
		this._rescuedText.gameObject.SetActive(true);
		this._rescuedText.text = this._textStrings["ui_thingie_rescued"];
		this._rescuedText.Commit();
	}

	private IEnumerator SetCharacterImage()
	{
		// Completes once RaritySlotBehaviour has built the creature for this definition.
		yield return base.StartCoroutine(this._raritySlotBehaviour.InitCreature(this._characterDm));
		yield break;
	}

	private void OnKeepButton()
	{
		Singleton<AudioManager>.instance.PlaySfx(this._audioNewThingie);
		// During the tutorial Keep only advances the tutorial step and leaves the popup open.
		if (!TutorialState.IsDone)
		{
			TutorialState.FinishStep = true;
			return;
		}
		this.OnCloseButton();
		// After keeping, the player is taken to the inventory unless already there.
		if (SceneTransitionManager.CurrentScene != SceneTransitionManager.Scene.InventoryScene)
		{
			SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.InventoryScene);
		}
	}

	private void OnRecycleButton()
	{
		// Sells the instance on the server; on an error the callback returns and the popup stays
		// open.
		Singleton<SessionManager>.instance.PurchaseSellCharacter(this._localModel.instanceId, delegate(ServerUtilities.PurchaseResponse resp)
		{
			if (resp.error != null)
			{
				return;
			}
			int num = 0;
			int num2 = 0;
			// Each updated entry overwrites num and num2, so the amounts kept are those of the
			// last key enumerated.
			foreach (string current in resp.Update.Keys)
			{
				num = resp.Update[current].Foodresouces;
				num2 = resp.Update[current].Moneyresouces;
			}
			// Removed instances are dropped from the local inventory so it matches the server
			// response.
			foreach (string current2 in resp.Remove.Keys)
			{
				Singleton<UserProfileManager>.instance.UserProfile.characterInventory.Remove(resp.Remove[current2].instanceId);
			}
			// The food amount from the response goes to UpdateFoodCount and also drives the fly-in
			// animation.
			Singleton<UserProfileManager>.instance.UpdateFoodCount(num);
			base.StartCoroutine(this.RecycleCoroutine(num.ToString()));
		});
	}

	private IEnumerator RecycleCoroutine(string foodAmount)
	{
		if (BasicMenuController.Instantiated)
		{
			// Animates food flying from the popup's food icon into the resource bar before
			// closing; without the menu controller the popup closes at once.
			yield return base.StartCoroutine(BasicMenuController.instance.AddResource(this._camera.WorldToScreenPoint(this._foodIcon.gameObject.transform.position), ShopDataModel.ShopItemType.Food, System.Convert.ToInt16(foodAmount), true));
		}
		Singleton<AudioManager>.instance.PlaySfx(this._blenderSound);
		this.OnCloseButton();
		yield break;
	}

	private void OnDismissButton()
	{
		this.OnCloseButton();
		if (this._localModel.dismissCB != null)
		{
			base.StartCoroutine(this.CallDismissCB());
		}
	}

	private IEnumerator CallDismissCB()
	{
		// Waits for the close fade started by OnCloseButton, so the callback runs after the popup
		// has finished closing.
		while (this.isFadeAnimationRunning)
		{
			yield return 0;
		}
		this._localModel.dismissCB();
		yield break;
	}

	public void EnableBlackLayer()
	{
		base.StartCoroutine(this.InstantiateBlackscreenCoroutine());
	}

	public void DisableBlackLayer()
	{
		base.StartCoroutine(this.DisableBlackLayerCoroutine());
	}

	public IEnumerator InstantiateBlackscreenCoroutine()
	{
		// Waits one second before covering the screen.
		yield return new WaitForSeconds(1f);
		this._blayerInstance = (UnityEngine.Object.Instantiate(this._blackLayer) as BlackLayer);
		this._blayerInstance.transform.parent = base.gameObject.transform;
		this._blayerInstance.gameObject.layer = 16;
		// The layer is parented to the popup and placed 20 units lower in z than the popup.
		this._blayerInstance.transform.position = new Vector3(0f, 0f, base.gameObject.transform.position.z - 20f);
		yield return base.StartCoroutine(this._blayerInstance.ShowLayerCoroutine());
		Vector3 pos = this._KeepButton.transform.localPosition;
		// Keep is moved to z -50, and the arrow, parented to it, to z -80 and 150 units above the
		// button's y.
		this._KeepButton.transform.localPosition = new Vector3(pos.x, pos.y, -50f);
		this._arrowInstance = (UnityEngine.Object.Instantiate(this._tutorialArrow) as GameObject);
		this._arrowInstance.gameObject.layer = 16;
		this._arrowInstance.transform.parent = this._KeepButton.transform;
		this._arrowInstance.transform.transform.Rotate(0f, 0f, 289f);
		this._arrowInstance.transform.localPosition = new Vector3(0f, pos.y + 150f, -80f);
		// Lifts the tutorial lock from ConfigureCoroutine for Keep only.
		this._KeepButton.collider.enabled = true;
		yield break;
	}

	public IEnumerator DisableBlackLayerCoroutine()
	{
		// Both objects are null-checked, so this may run before InstantiateBlackscreenCoroutine
		// has created them.
		if (this._arrowInstance != null)
		{
			UnityEngine.Object.Destroy(this._arrowInstance);
		}
		if (this._blayerInstance != null)
		{
			yield return base.StartCoroutine(this._blayerInstance.HideLayerCoroutine());
		}
		yield break;
	}

	protected override void OnDestroy()
	{
		// Closing the popup by any route during the tutorial also marks the current step finished.
		if (!TutorialState.IsDone)
		{
			TutorialState.FinishStep = true;
		}
		// Removing the handler stops the session from restarting ConfigureCoroutine on this
		// destroyed object.
		SessionManager.DataModelUpdate -= new Action(this.Configure);
		base.OnDestroy();
		if (!this._isDestroyed)
		{
			this._isDestroyed = true;
		}
	}
}
