using System;
using UnityEngine;

/// <summary>
/// Calls back once after a set number of seconds of the engine's Time. It does not repeat: a
/// callback that wants another period calls RestartTimer.
/// </summary>
public class SimpleTimer : MonoBehaviour
{
	private float _duration;

	private Action _callback;

	private float _elapsed;

	private bool _running;

	public void SetTimer(float duration, Action callback, bool start)
	{
		_duration = duration;
		_callback = callback;
		_elapsed = 0;
		_running = start;
	}

	public void RestartTimer()
	{
		_elapsed = 0;
		_running = true;
	}

	public void StopTimer()
	{
		_running = false;
	}

	private void Update()
	{
		if (!_running)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		if (_elapsed >= _duration)
		{
			// Stopped before the callback, so a RestartTimer inside it starts a new period.
			_running = false;
			_callback();
		}
	}
}
