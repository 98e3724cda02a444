/*
 * Base for creature cards that can be dragged and swapped. It holds the card's power text, rarity
 * sprite, character, drag flags, and the stored original position and rotation that subclasses
 * read and write. Awake, after the base button setup, caches localized strings and sound clips by
 * key, and GetText and GetSound look them up for subclasses. Init writes the character's power and
 * rarity icon.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class SwappingCreatureBehaviour : LongPressButton
{
	[SerializeField]
	protected tk2dTextMesh _powerText;
	
	[SerializeField]
	protected tk2dSprite _raritySprite;
	
	protected UserCharacter _characterInstance;
	private bool _isSelected = false;
	private bool _isSwapping = false;
	private AudioClip _audioThingieLaugh;
	private AudioClip _audioThingieFeed;
	private AudioClip _audioThingieButtonsOpen;
	private AudioClip _audioThingiePickUp;
	private AudioClip _audioThingiePutDown;
	private Vector3 _originalPosition;
	private Quaternion _originalRotation;
	
	private Dictionary<string, string> _textStrings;
	private Dictionary<string, AudioClip> _soundCreatures;
	
	public UserCharacter CharacterInstance 
	{ 
		get 
		{
			return _characterInstance; 
		}
		set
		{ 
			_characterInstance = value; 
		} 
	}

	public bool IsSwapping
	{
		get
		{
			return _isSwapping;
		}
		set
		{
			_isSwapping = value;
		}
	}
	
	public bool IsSelected 
	{
		get 
		{ 
			return _isSelected; 
		}
		set 
		{ 
			_isSelected = value;	
		}
	}
	
	public Vector3 OriginalPosition 
	{
		get 
		{ 
			return _originalPosition; 
		}
		set 
		{ 
			_originalPosition = value; 
		}
	}

	public Quaternion OriginalRotation 
	{
		get
		{ 
			return _originalRotation; 
		}
		set
		{ 
			_originalRotation = value; 
		}
	}

	public tk2dTextMesh PowerText 
	{
		get 
		{
			return _powerText;
		}
		set
		{
			_powerText = value;
		}
	}

	public tk2dSprite RaritySprite 
	{
		get 
		{
			return _raritySprite;
		}
		set
		{
			_raritySprite = value;
		}
	}
	
	#region Unity Methods

	public override void Awake()
	{
		base.Awake();
		
		OnLocalize();
		InitSfx();
	}
	
	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Subclasses run this through StartCoroutine and wait for it before loading their own visuals.
	/// </summary>
	public virtual IEnumerator Init(UserCharacter userCharacter)
	{
		SetPower(userCharacter.power);
		SetRarityIcon(userCharacter.characterDM.rarity);
		
		yield return 1;
	}
	
	protected void SetPower(int power)
	{
		_powerText.text = power.ToString();
		_powerText.Commit();
	}
	
	protected void SetRarityIcon(CharacterDataModel.RarityType rarityType)
	{
		// The sprite name is built from the rarity enum's name: Rare gives RarityIcon_PowerRare.
		int raritySpriteId = _raritySprite.GetSpriteIdByName(string.Format("RarityIcon_Power{0}", rarityType.ToString()));
		_raritySprite.SetSprite(raritySpriteId);
	}
	
	private void OnLocalize()
	{
		// A new dictionary is built on each call, so Add never meets a key that is already
		// present. The not-enough-resources text is formatted with the localized food word.
		_textStrings = new Dictionary<string, string>();
		
		_textStrings.Add("ui_title_notification", LocalizationManager.instance.Get("ui_title_notification"));
		_textStrings.Add("ui_body_not_enough_resources", LocalizationManager.instance.Get("ui_body_not_enough_resources", LocalizationManager.instance.Get("ui_food")));
		_textStrings.Add("ui_title_recycle", LocalizationManager.instance.Get("ui_title_recycle"));
		_textStrings.Add("ui_body_food_credits", LocalizationManager.instance.Get("ui_body_food_credits", "foodAmount"));
		_textStrings.Add("ui_ok", LocalizationManager.instance.Get("ui_ok"));
		_textStrings.Add("ui_title_max_level", LocalizationManager.instance.Get("ui_title_max_level"));
		_textStrings.Add("ui_body_max_level", LocalizationManager.instance.Get("ui_body_max_level"));
	}
	
	private void InitSfx()
	{
		// These keys are the ones GetSound callers pass, such as PickUp and PutDown; each clip is
		// loaded from Resources once per Awake.
		_soundCreatures = new Dictionary<string, AudioClip>();
		
		_soundCreatures.Add("AudioLaugh", (AudioClip)Resources.Load(ResourcesPath.SfxThingieLaugh, typeof(AudioClip)));
		_soundCreatures.Add("AudioFeed", (AudioClip)Resources.Load(ResourcesPath.SfxFeedThingieCombo, typeof(AudioClip)));
		_soundCreatures.Add("AudioButtonsOpen", (AudioClip)Resources.Load(ResourcesPath.SfxQuickSelectOpen, typeof(AudioClip)));
		_soundCreatures.Add("PickUp", (AudioClip)Resources.Load(ResourcesPath.SfxPickUp, typeof(AudioClip)));
		_soundCreatures.Add("PutDown", (AudioClip)Resources.Load(ResourcesPath.SfxPutDown, typeof(AudioClip)));
	}

	#endregion
	
	public string GetText(string key)
	{
		// An unknown key yields an empty string instead of throwing.
		if (_textStrings.ContainsKey(key))
		{
			return _textStrings[key];
		}
		
		return string.Empty;
	}
	
	public AudioClip GetSound(string key)
	{
		// An unknown key yields null.
		if (_soundCreatures.ContainsKey(key))
		{
			return _soundCreatures[key];
		}
		
		return null;
	}
}
