/*
 * A popup that shows a creature's food value and lets the player recycle the creature or dismiss
 * the popup. Recycling closes the popup first and then passes the creature id to the model's
 * callback. Dismissing, including through the back button, runs dismissCallback first and then
 * closes.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;
using System;

public class RecyclePopupController : PopupController
{
	[SerializeField] private tk2dTextMesh _foodValueText;

	public class Model : PopupDataModel
	{
		public string creatureId;
		public int foodValue;
		public Action<string> callback;
		public Action dismissCallback;
	}
    private bool _isDestroyed;
    private Model _localModel;

    protected override IEnumerator Start()
	{
		// Calling base.Start() only creates its enumerator, so Configure runs on the first frame
		// without waiting for the open transition.
		base.Start();
		_localModel = model as Model;
		Configure();
		yield return 1;
    }

    public override void OnBackButton()
	{
		OnDismissButton();
	}

	private void Configure()
	{
		_foodValueText.text = _localModel.foodValue.ToString();
		_foodValueText.Commit();
	}

    private void OnDismissButton()
    {
        if (_localModel.dismissCallback != null){
            _localModel.dismissCallback();
        }
        OnCloseButton();
	}

    private void RecicleButton()
    {
		OnCloseButton();
        if (_localModel.callback != null){
            Log.Warning("LocalModel is "+_localModel);
            Log.Warning("Calling callback "+_localModel.callback);
            _localModel.callback(_localModel.creatureId);
        }
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(!_isDestroyed)
		{
			_isDestroyed = true;
		}
	}
}
