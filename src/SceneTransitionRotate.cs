/*
 * Turns the object from its rotation at PrepareTransition toward that rotation plus the Euler
 * offset amount, spherically interpolated by progress t.
 */
using UnityEngine;

public class SceneTransitionRotate : SceneTransition
{
	public Vector3 amount = new Vector3(0,0,0);
	
	Quaternion destination;
	Quaternion original;
	
	public override void PrepareTransition()
	{
		destination = Quaternion.Euler(gameObject.transform.eulerAngles + amount);
		original = gameObject.transform.rotation;
		
		base.PrepareTransition();
    }

	public override void UpdateTransition(float t)
    {        
		gameObject.transform.rotation = Quaternion.Slerp(original,destination,t);
    }
}
