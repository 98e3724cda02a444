using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the registered StateBehaviour states by name. Each Run runs the current state once and
/// moves to the state name it returns, ending the old state and starting the new one.
/// </summary>
public class StateMachine : MonoBehaviour
{
	private Dictionary<string, StateBehaviour> _states = new Dictionary<string, StateBehaviour>();

	private StateBehaviour _currentState;

	public void RegisterState(string name, StateBehaviour state)
	{
		_states[name] = state;
	}

	public void SetState(string name)
	{
		if (_currentState != null)
		{
			_currentState.EndState();
		}
		_currentState = _states[name];
		_currentState.StartState();
	}

	public void Run()
	{
		string next = _currentState.Run();
		if (next != _currentState.name)
		{
			SetState(next);
		}
	}
}
