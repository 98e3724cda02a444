/*
 * Scales the object from its local scale at PrepareTransition by amount times t, and restores that
 * starting scale when the transition ends.
 */
using UnityEngine;

public class SceneTransitionScale : SceneTransition
{
	public Vector3 amount = new Vector3(0,0,0);
	
	Vector3 original;

	public override void PrepareTransition()
	{
		original = gameObject.transform.localScale;
		base.PrepareTransition();
	}

	public override void EndTransition ()
	{
		gameObject.transform.localScale = original;
		base.EndTransition();
	}

	public override void UpdateTransition(float t)
    {
		gameObject.transform.localScale = original + amount * t;
    }
}
