/*
 * Shows the user's team in swap slots: configure starts one slot load per team member, in the
 * order the team dictionary gives. Closing hides every slot's children before the base close, and
 * dismissing first calls the model's dismissCallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwapPopupController : PopupController
{
	[SerializeField] SwapSlotBehaviour[] _swapSlots = null;
	[SerializeField] tk2dTextMesh _popUpTitle = null;

	private bool		_isDestroyed = false;
	private Model		_localModel;

	#region Mono Behaviour

	protected override IEnumerator Start()
	{
		base.Start();

		onLocalize();

		_localModel = model as Model;
		
		configure();
		
		yield return 1;
	}

	#endregion
	
	#region Configure

	/// <summary>
	/// counter pairs each team member with a slot index, so the team must not be larger than
	/// _swapSlots.
	/// </summary>
	private void configure()
	{
		int counter	= 0;
		//conseguir team
		foreach(var characterOfTeam in UserProfileManager.instance.UserProfile.characterTeam.Values)
		{
			StartCoroutine(_swapSlots[counter].Init(characterOfTeam.characterDM.id, characterOfTeam.characterDM.bundleId));
			counter++;
		}
	}

	#endregion

	#region Events

	/// <summary>
	/// dismissCallback is called without a null check, so the model must set it.
	/// </summary>
	private void OnDismissButton()
	{
		_localModel.dismissCallback();
		OnCloseButton();
	}

	public override void OnCloseButton ()
	{
		foreach(SwapSlotBehaviour slot in _swapSlots)
		{
			slot.gameObject.SetChildrenActiveRecursively(false);
		}
		base.OnCloseButton ();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(!_isDestroyed)
		{
			_isDestroyed = true;
		}
	}

	#endregion

	void onLocalize()
	{
		if (TutorialState.IsDone)
		{
			_popUpTitle.text = LocalizationManager.instance.Get("ui_title_team");
			_popUpTitle.Commit();
		}
		else
		{
			_popUpTitle.text = LocalizationManager.instance.Get("ui_title_team");
			_popUpTitle.Commit();
		}
	}

	#region Model
	public class Model : PopupDataModel
	{
		public string creatureId;
		public System.Action<string> changeCallback;
		public System.Action dismissCallback;
	}
	#endregion
}
