using System;
using UnityEngine;

/// <summary>
/// Counts the engine's Time down from a start value, reporting the time left every frame and
/// calling the end callback once at zero. Paused time is not counted.
/// </summary>
public class CountDownTimer : MonoBehaviour
{
	private float _currentTime;

	private Action<float> _onTick;

	private Action _onEnd;

	private bool _counting;

	private bool _paused;

	public float CurrentTime
	{
		get { return _currentTime; }
	}

	public void StartCount(float totalTime, Action<float> onTick, Action onEnd)
	{
		_currentTime = totalTime;
		_onTick = onTick;
		_onEnd = onEnd;
		_paused = false;
		_counting = true;
		_onTick(_currentTime);
	}

	public void ReduceTime(float amount)
	{
		_currentTime -= amount;
	}

	public void Pause(bool paused)
	{
		_paused = paused;
	}

	private void Update()
	{
		if (!_counting || _paused)
		{
			return;
		}
		_currentTime -= Time.deltaTime;
		if (_currentTime <= 0)
		{
			_currentTime = 0;
			_counting = false;
			_onTick(_currentTime);
			_onEnd();
			return;
		}
		_onTick(_currentTime);
	}
}
