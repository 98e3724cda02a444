using System;
using UnityEngine;
using System.Collections;

public class NoticePopupController : PopupController 
{
	[SerializeField]
	private NoticeImage _noticeImage;
	[SerializeField]
	private GameObject _countDownGameObject;
	[SerializeField]
	private tk2dTextMesh _countDays;
	[SerializeField]
	private tk2dTextMesh _textDays;
	[SerializeField]
	private tk2dTextMesh _countHours;
	[SerializeField]
	private tk2dTextMesh _textHours;
	[SerializeField]
	private UIButton _goButton;
	
	private bool _isDestroyed;

	private Model _localModel;

	public new class Model : PopupDataModel
	{
		public Action<NoticeManager.Actions> goCallback;
		public Action closeCallback;
		public NoticeManager.NoticeDataModel notice;
	}
	
	protected override IEnumerator Start ()
	{
		_localModel = model as Model;
		
		Configure();
		
		yield return StartCoroutine(base.Start());
	}
	
	private void Configure()
	{
		// The countdown block is hidden unless the notice asks for it.
		_countDownGameObject.SetActive(_localModel.notice.showCountdown);
		if (_localModel.notice.showCountdown)
		{
			int days = TimeUtility.GetLeftDays(_localModel.notice.end, Utilities.RoundMethod.Floor);
			// Days are floored, so 0 or 1 day left uses the singular label.
			if (days > 1)
   				_textDays.text = LocalizationManager.instance.Get("ui_days");
			else
				_textDays.text = LocalizationManager.instance.Get("ui_day");
			_textDays.Commit();
			_countDays.text = days.ToString();
			_countDays.Commit();
			
			// 86400000 is one day in ms. Whole days are removed from end so hours are the
			// remainder: 2 days 5.5 h left shows 2 and 5.
			int hours = TimeUtility.GetLeftHours(_localModel.notice.end - (days * 86400000L), Utilities.RoundMethod.Floor);
			if (hours > 1)
   				_textHours.text = LocalizationManager.instance.Get("ui_hours");
			else
				_textHours.text = LocalizationManager.instance.Get("ui_hour");
			_textHours.Commit();
			_countHours.text = hours.ToString();
			_countHours.Commit();
		}

		// The button is only ever hidden here. Otherwise it keeps its prefab state.
		if(_localModel.notice.action == NoticeManager.Actions.None)
		{
			_goButton.gameObject.SetActive(false);
		}

		StartCoroutine(_noticeImage.ChangeImageCoroutine(_localModel.notice.body));
	}

	public override void OnBackButton()
	{
		OnDismissButton();
	}

	private void OnDismissButton()
	{
		if (_localModel.closeCallback != null)
			_localModel.closeCallback();
		
		OnCloseButton();
	}

	/// <summary>
	/// Go runs goCallback with the notice's action, then dismisses as the dismiss button does.
	/// </summary>
	private void GoButton()
	{
		if (_localModel.goCallback != null)
			_localModel.goCallback(_localModel.notice.action);

		OnDismissButton();
	}

	public override void OnCloseButton()
	{
		base.OnCloseButton();
	}
	
	// -----------------------------------------------
	// OnDestroy
	// -----------------------------------------------
	protected override void OnDestroy()
	{
		base.OnDestroy();
				
		if (!_isDestroyed)
		{
			_isDestroyed = true;
		}	
	}
}
