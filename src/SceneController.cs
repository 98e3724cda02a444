using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a scene. It registers with SceneTransitionManager when it wakes, plays its scene's
/// transitions when the manager pumps it and reports back when they are done. Each scene raises
/// SceneTransitionManager.readyToTransitionIn itself once its content is ready.
/// </summary>
public class SceneController : MonoBehaviour
{
	[SerializeField] private AudioClip _backgroundMusic;

	private List<SceneTransition> _transitions = new List<SceneTransition>();
	private bool _transitionIn;
	private bool _transitioning;
	private float _transitionStart;
	private float _transitionDuration;
	private bool _destroyed;

	/// <summary>
	/// A root that stays across scenes overrides this with false.
	/// </summary>
	public virtual bool DestroyOnTransition
	{
		get { return true; }
	}

	/// <summary>
	/// True from the end of the transition out, while the object waits for its destruction.
	/// </summary>
	public bool Destroyed
	{
		get { return _destroyed; }
	}

	public virtual void Awake()
	{
		SceneTransitionManager.RegisterSceneRoot(this);
		PlayBackgroundMusic();
	}

	public virtual void Update()
	{
	}

	// With a popup open, the popup reads the key itself; else Back goes back a scene, and with nothing to go back to
	// (the first scene) asks to quit.
	public virtual void OnBackButton()
	{
		if (PopupManager.CurrentPopupDM == null && !SceneTransitionManager.PopScene())
		{
			BackButton.ConfirmQuitApplication();
		}
	}

	public virtual void PlayBackgroundMusic()
	{
		if (_backgroundMusic != null)
		{
			Singleton<AudioManager>.instance.PlayMusic(_backgroundMusic, true);
		}
	}

	protected virtual void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			Singleton<AudioManager>.instance.StopMusic();
		}
		else
		{
			PlayBackgroundMusic();
		}
	}

	protected virtual void _OnEndTransitionIn()
	{
	}

	public void OnPrepareTransitionIn(SceneTransition.Type type)
	{
		PrepareTransitions(type, true);
	}

	/// <summary>
	/// Puts every effect at its start (t = 1) before the scene shows.
	/// </summary>
	public void OnWarmTransitionIn()
	{
		foreach (SceneTransition transition in _transitions)
		{
			transition.UpdateTransition(1f);
		}
	}

	public void OnBeginTransitionIn()
	{
		BeginTransitions();
	}

	public void OnEndTransitionIn()
	{
		_OnEndTransitionIn();
	}

	public void OnPrepareTransitionOut(SceneTransition.Type type)
	{
		PrepareTransitions(type, false);
	}

	public void OnBeginTransitionOut()
	{
		BeginTransitions();
	}

	public void OnEndTransitionOut()
	{
		_destroyed = true;
		Destroy(gameObject);
	}

	/// <summary>
	/// Called every frame of a transition by SceneTransitionManager; does nothing until the
	/// transition has begun.
	/// </summary>
	public void PumpTransitions()
	{
		if (!_transitioning)
			return;

		float progress = _transitionDuration > 0f ? (Time.time - _transitionStart) / _transitionDuration : 1f;
		if (progress > 1f)
			progress = 1f;
		foreach (SceneTransition transition in _transitions)
		{
			float t = transition.duration > 0f ? Mathf.Min(1f, progress * _transitionDuration / transition.duration) : 1f;
			transition.UpdateTransition(_transitionIn ? 1f - t : t);
		}
		if (progress < 1f)
			return;

		_transitioning = false;
		foreach (SceneTransition transition in _transitions)
		{
			transition.EndTransition();
		}
		_transitions.Clear();
		if (_transitionIn)
			SceneTransitionManager.FinishedTransitionIn(this);
		else
			SceneTransitionManager.FinishedTransitionOut(this);
	}

	private void PrepareTransitions(SceneTransition.Type type, bool transitionIn)
	{
		_transitionIn = transitionIn;
		_transitions.Clear();
		_transitionDuration = 0f;
		foreach (SceneTransition transition in GetComponentsInChildren<SceneTransition>(true))
		{
			if (transition.type != type)
				continue;
			_transitions.Add(transition);
			_transitionDuration = Mathf.Max(_transitionDuration, transition.duration);
			transition.PrepareTransition();
		}
	}

	private void BeginTransitions()
	{
		_transitionStart = Time.time;
		_transitioning = true;
	}
}
