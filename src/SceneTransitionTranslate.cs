/*
 * Moves the object from its local position at PrepareTransition by amount times t, so a t of 0.5
 * gives half the offset.
 */
using UnityEngine;

public class SceneTransitionTranslate : SceneTransition
{
	public Vector3 amount = new Vector3(0,0,0);

	Vector3 original;

	public override void PrepareTransition()
	{
		original = gameObject.transform.localPosition;

		base.PrepareTransition();
	}

	public override void UpdateTransition(float t)
    {
		gameObject.transform.localPosition =  original + amount * t;		
    }
}
