/*
 * Shows a short-lived achievement notice. Start raises the shared notification count, fills the
 * two labels from the popup Model, slides the message to its local origin, holds it for
 * CLOSE_AFTER seconds, then starts the slide-out and closes the popup. OnDestroy lowers the count
 * again and reports the dismissal through the model's callback, guarded so this runs once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class AchievementNotificationPopUpController : PopupController 
{
	private const float CLOSE_AFTER = 2.5f;
	private const float GROWL_TRANSITION_TIME = 0.3f;

	[SerializeField] private GameObject _growlMessage;
	[SerializeField] private tk2dTextMesh _achievementName;
	[SerializeField] private tk2dTextMesh _achievementDescription;

	/// <summary>
	/// Opening tweens localPosition to this origin from wherever the prefab placed the message;
	/// closing tweens it 400 units along x.
	/// </summary>
	private Vector3 GROWL_INITIAL_POSITION = new Vector3(0, 0, 0);
	private Vector3 GROWL_FINAL_POSITION = new Vector3(400, 0, 0);

	public class Model : PopupDataModel
	{
		public string achivementName;
		public string achivementDescription;
		public Action dismissCB;
	}

	private Model _localModel;
	private bool _isDestroyed = false;
	
	protected override IEnumerator Start() 
	{
		PopupManager.ModifyNotificationCount(1);
		_localModel = model as Model;
		
		Configure();

		yield return StartCoroutine(OpenMessageCoroutine());

		yield return new WaitForSeconds(CLOSE_AFTER);

		// The slide-out is started but not awaited, so OnCloseButton runs in the same frame.
		StartCoroutine(CloseMessageCoroutine());

		OnCloseButton();

		yield return 1;
	}

	private void Configure()
	{
		_achievementName.text = _localModel.achivementName;
		_achievementName.Commit();
		_achievementDescription.text = _localModel.achivementDescription;
		_achievementDescription.Commit();
	}

	protected IEnumerator OpenMessageCoroutine()
	{
		Sequence seq = new Sequence();
		seq.Insert(0, HOTween.To(_growlMessage.transform, GROWL_TRANSITION_TIME, new TweenParms().Prop("localPosition", GROWL_INITIAL_POSITION).Ease(EaseType.Linear)));

		seq.Play();	
		
		// Waiting the tween's own duration lets the caller's yield resume as the slide ends.
		yield return new WaitForSeconds(GROWL_TRANSITION_TIME);
	}

	protected IEnumerator CloseMessageCoroutine()
	{		
		Sequence seq = new Sequence();
		seq.Insert(0, HOTween.To(_growlMessage.transform, GROWL_TRANSITION_TIME, new TweenParms().Prop("localPosition", GROWL_FINAL_POSITION).Ease(EaseType.Linear)));
		
		seq.Play();	
		
		yield return new WaitForSeconds(GROWL_TRANSITION_TIME);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (!_isDestroyed)
		{
			PopupManager.ModifyNotificationCount(-1);

			// Requires the model to carry a non-null dismissCB.
			_localModel.dismissCB();
			_isDestroyed = true;
		}
	}
}
