/*
 * Shows a popup that fades in, loads a creature asset into the proxy, plays one named Spine
 * animation once, then fades out and closes itself. Start drives the whole sequence as one
 * coroutine, using the base PopupController for the model lookup and for closing. Start adds one
 * to the PopupManager notification count, and OnDestroy takes it back once, with _isDestroyed
 * stopping a second decrement.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System;

public class AnimationPopupController : PopupController
{
	[SerializeField] private tk2dSpineAnimation _animation;
	[SerializeField] private Creature2DProxy _creature;
	public class Model : PopupDataModel 
	{
		public string animationName;
		public int bundleId;
		public Action finishCallback;
	}

	/// <summary>
	/// Duration in seconds of every alpha tween in ShowCoroutine and HideCoroutine; it is static,
	/// so all instances share it.
	/// </summary>
	private static float _animationTime = 1;
    private bool _isDestroyed;
    private Model _localModel;

    protected override IEnumerator Start()
	{
        PopupManager.ModifyNotificationCount(1);
		_localModel = model as Model;
		yield return StartCoroutine(ShowCoroutine());

        // The prefab name is built from the model id, e.g. id 7 gives "Creature_7.prefab", loaded
        // from the model's bundleId.
        yield return StartCoroutine(_creature.ChangeAssetCoroutine("Creature_" + _localModel.id + ".prefab", _localModel.bundleId));

        _creature.Prefab.gameObject.layer = LayerMask.NameToLayer("PopUpAnimation");
		_animation.state.Time = 0;
		_animation.loop = false;
		_animation.animationName = _localModel.animationName;
		_animation.gameObject.transform.localPosition = new Vector3(0,272,-2);
		// Polls once per frame until the animation clock passes one second; once it passes half a
		// second, the creature's children are deactivated on each remaining frame.
		while(_animation.state.Time < 1f)
		{
			if(_animation.state.Time > .5f)
			{
				_creature.gameObject.SetChildrenActiveRecursively(false);
			}
			yield return 0;
		}
		yield return new WaitForSeconds(1f);
		_animation.gameObject.SetChildrenActiveRecursively(false);
		yield return StartCoroutine(HideCoroutine());
		// finishCallback is invoked without a null check, so the model must supply one.
		_localModel.finishCallback();
		OnCloseButton();
		yield return 1;
	}

    private void Configure() {
    }
	private IEnumerator ShowCoroutine()
	{
		Sequence seq = new Sequence ();
		foreach (var sprite in GetComponentsInChildren<tk2dSprite>())
		{
			seq.Insert(0f, HOTween.To(sprite, _animationTime, "Alpha", 1));
		}
		seq.Play();
		yield return StartCoroutine(seq.WaitForCompletion());
	}
	
	private IEnumerator HideCoroutine()
	{
		Sequence seq = new Sequence ();
		foreach (var sprite in GetComponentsInChildren<tk2dSprite>())
		{
			HOTween.Kill(sprite);
			seq.Insert(0f, HOTween.To(sprite, _animationTime, "Alpha", 0));
		}
		
		foreach (var text in GetComponentsInChildren<tk2dTextMesh>())
		{
			Destroy(text.gameObject);
		}
		
		seq.Play();
		yield return StartCoroutine(seq.WaitForCompletion());
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The flag lets the count drop at most once per instance, however many times this runs.
		if(!_isDestroyed)
        {
		    PopupManager.ModifyNotificationCount(-1);
            _isDestroyed = true;
        }
	}
}
