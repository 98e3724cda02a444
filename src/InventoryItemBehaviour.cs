/*
 * Makes an inventory list entry that can be dragged into a scene. Init fills it either as a
 * broom-closet counter or as a character card, and while a drag is active, Update moves it under
 * the pointer using the scene camera. The first drag frame stores its list position and rotation
 * and fires the enable callback. GoBackToOriginalPosition restores them through
 * GoBackToListCamera, while MoveToSpecificPosition tweens the entry elsewhere. Reset clears
 * callbacks, button subscriptions and visuals so the entry can be filled again.
 */
using System.Collections;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class InventoryItemBehaviour : SwappingCreatureBehaviour
{
	#region Inspector variables
	
	[SerializeField]
	private GameObject _itemGameObject;
	
	[SerializeField]
	private SpriteProxy _characterAvatar;
	
	[SerializeField]
	private UIButton _selectButton;
	
	[SerializeField]
	private GameObject _avatarShadow;
	
	[SerializeField]
	private GameObject _isNewGameObject;

	[SerializeField]
	private GameObject _broomClosetGameObject;
	
	[SerializeField]
	private tk2dTextMesh _broomClosetCount;

	[SerializeField]
	private UIButton _broomClosetButton;
	
	#endregion
	
	private Action<GameObject> _inventoryItemEnableCallback;
	private Action _inventoryItemDisableCallback;
	//The Scene Camera 
	private Camera _sceneCamera;
	//The List Camera
	private Camera _listCamera;
	
	private UIDragCamera _itemDragCamera;
	private UIDragCamera _characterDragCamera;
	
	private int normalSpriteId;

	public UIButton SelectButton 
	{
		get 
		{
			return _selectButton;
		}
		set
		{
			_selectButton = value;
		}
	}

	public Action<GameObject> InventoryItemEnableCallback
	{
		set
		{
			_inventoryItemEnableCallback = value;
		}
	}

	public Action InventoryItemDisableCallback
	{
		set
		{
			_inventoryItemDisableCallback = value;
		}
	}
	
	public Camera SceneCamera 
	{ 
		set 
		{ 
			_sceneCamera = value;
		} 
	}

	public Camera ListCamera 
	{ 
		set 
		{ 
			_listCamera = value;
		} 
	}

	public UIButton BroomClosetButton 
	{
		get 
		{
			return _broomClosetButton;
		}
		set
		{
			_broomClosetButton = value;
		}
	}

	#region Unity Methods

	public override void Awake()
	{
		base.Awake();
		
		_itemDragCamera = gameObject.GetComponent<UIDragCamera>();
		_characterDragCamera = _selectButton.GetComponent<UIDragCamera>();
		// Captured after base.Awake and before any Init changes the sprite, so Reset can put the
		// default rarity sprite back.
		normalSpriteId = _raritySprite.spriteId;
	}
	
	public override void Update()
	{
		base.Update();
		MoveCreature();
	}

	private void MoveCreature()
	{
		// While the base button reports a drag, the drag cameras on this item and on its select
		// button stay off every frame, and the item is drawn by the scene camera.
		if (StartDrag)
		{
			EnableUIDragsCameras(false);
			ViewCamera = _sceneCamera;
			
			// Only the first drag frame enters this block, because IsSelected is set inside it;
			// the position and rotation stored here are what GoBackToListCamera restores.
			if (!IsSelected)
			{
				AudioManager.instance.PlaySfx(GetSound("PickUp"));
				
				OriginalPosition = transform.position;
				OriginalRotation = transform.rotation;
			
				IsSelected = true;
				IsSwapping = true;
				
				_inventoryItemEnableCallback(this.gameObject);
			}
			
			Vector3 destinationPosition;
			
			// A single touch drives the item; with no touch or several touches the mouse position
			// is used. Only x and y follow the pointer, while z is kept.
			if (Input.touchCount == 1)
			{
				destinationPosition = _sceneCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
			} 
			else 
			{
				destinationPosition = _sceneCamera.ScreenToWorldPoint(Input.mousePosition);
			}
			
			_avatarShadow.SetActive(false);
			transform.position = new Vector3(destinationPosition.x, destinationPosition.y, transform.position.z);
			transform.rotation = Quaternion.identity;
			
			_selectButton.enabled = false;
		}
		else
		{
			// When not dragging, the drag cameras are turned back on every frame.
			EnableUIDragsCameras(true);
			
			if (IsSwapping)
			{
				AudioManager.instance.PlaySfx(GetSound("PutDown"));
				
				IsSelected = false;
			}
		}
	}
	
	#endregion
	
	public void ChangeToSceneCamera()
	{
		OriginalPosition = transform.position;
		OriginalRotation = transform.rotation;
		
		ViewCamera = _sceneCamera;
		
		// Projects the item's list-camera world position to screen space and back into
		// scene-camera world space, so it keeps the same spot on screen after the switch; local z
		// is then set to 0.
		Vector3 convertedPosition = _sceneCamera.ScreenToWorldPoint(_listCamera.WorldToScreenPoint(OriginalPosition));
	
		transform.position = convertedPosition;
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
		
		transform.rotation = Quaternion.identity;
	}

	public void GoBackToListCamera()
	{
		transform.rotation = OriginalRotation;
		ViewCamera = _listCamera;
		transform.position = OriginalPosition;
	}

	public IEnumerator GoBackToOriginalPosition() 
	{
		_avatarShadow.SetActive(true);
		
		// The disable callback must have been set before this runs. The item jumps back without a
		// tween, and the select button is re-enabled only once the tutorial is done.
		_inventoryItemDisableCallback();
		
		GoBackToListCamera();
		
		if (_selectButton != null)
			_selectButton.enabled = TutorialState.IsDone;
		
		yield return 1;
	}

	public IEnumerator MoveToSpecificPosition(Vector3 position)
	{
		bool finish = false;
		
		// The loop below polls finish each frame until the 0.2 second linear tween to position
		// completes, which also re-enables the select button.
		SequenceParms sequenceParms = new SequenceParms().OnComplete(() => {
			_selectButton.enabled = true;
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
	
	public void Reset()
	{
		// Stops any running movement coroutine, drops button subscriptions, cameras and callbacks,
		// hides both content objects and restores the default rarity sprite captured in Awake.
		StopAllCoroutines();
		 
		_broomClosetButton.ResetSubscriptions();
		_broomClosetButton.viewCamera = null;
		
		_selectButton.viewCamera = null;
		_selectButton.Id = null;
		_selectButton.ResetSubscriptions();

		_inventoryItemEnableCallback = null;
		_inventoryItemDisableCallback = null;
		
		CharacterInstance = null;
		
		_itemGameObject.SetActive(false);
		_broomClosetGameObject.SetActive(false);

		Enable = true;
		
		_powerText.text = null;
		_raritySprite.SetSprite(normalSpriteId);
	}
	
	public IEnumerator Init(UserCharacter userCharacter, bool isBroomCloset = false, int broomClosetCount = 0)
	{
		_selectButton.enabled = TutorialState.IsDone;
		
		// The list camera is whatever ViewCamera holds at Init; dragging and ChangeToSceneCamera
		// later switch ViewCamera to the scene camera, and GoBackToListCamera returns to this one.
		_listCamera = ViewCamera;
		
		// A broom-closet entry shows only its count and is disabled; a character entry shows the
		// new marker, then power and rarity from base.Init, then its avatar.
		if (isBroomCloset)
		{
			_broomClosetGameObject.SetActive(true);
			
			_broomClosetCount.text = broomClosetCount.ToString();
			_broomClosetCount.Commit();
			
			Enable = false;
		}
		else
		{
			_isNewGameObject.SetActive(userCharacter.isNew);
			_itemGameObject.SetActive(true);
			
			yield return StartCoroutine(base.Init(userCharacter));
			
			_characterAvatar.ChangeAsset(userCharacter.characterDM.AvatarAssetId, userCharacter.characterDM.bundleId, false);
		}
	}

	public void EnableUIDragsCameras(bool enable)
	{
		_itemDragCamera.enabled = enable;
		_characterDragCamera.enabled = enable;
	}
}
