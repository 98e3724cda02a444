/*
 * Forces the object active for the length of a transition, then restores its earlier active state.
 */
using UnityEngine;


public class SceneTransitionActivate : SceneTransition {
    private bool original;

    public override void PrepareTransition() {
        original = gameObject.activeSelf;
        gameObject.SetActive(true);
        base.PrepareTransition();
    }

    public override void EndTransition() {
        gameObject.SetActive(original);
        base.EndTransition();
    }
}
