/*
 * Abstract named state with start and end hooks and a Run step that returns a string.
 */
using UnityEngine;

public abstract class StateBehaviour
{
	public string name;

	public abstract void StartState();
	
	public abstract string Run();
	
	public abstract void EndState();
}
