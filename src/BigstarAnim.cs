/*
 * Animates a large star sprite shrinking onto a target star. Once the shrink ends it hides itself,
 * activates the target, plays the target's pop animation and a sound, and waits for the pop to
 * finish plus 0.3 seconds. AnimationCoroutine must run through StartCoroutine, and a caller can
 * yield on it to chain effects.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class BigstarAnim : MonoBehaviour {

    private const float _maxScale = 7.0f;
    private const float _scaleTime = 0.15f;

    public AudioClip _currentSound; 
    
    public IEnumerator AnimationCoroutine(GameObject Star)
    {
        gameObject.renderer.enabled = true;
        Vector3 endPosition = Star.transform.position;
        gameObject.transform.position = endPosition;
        gameObject.transform.localScale = Vector3.one * _maxScale;
        // With a loop count of one the yoyo never reverses, so the sprite goes from 7x to normal
        // scale once, over 0.15 seconds.
        var seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));
        seq.Append(HOTween.To(gameObject.transform, _scaleTime, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear)));
        seq.Play();
        while (seq.isComplete == false)
        {
            yield return 0;
        }


        gameObject.renderer.enabled = false;
        Star.SetActive(true);
        Star.animation.Play("AnimMap_StarPop");
        Singleton<AudioManager>.instance.PlaySfx(_currentSound);
        // The sound plays alongside the pop, and the coroutine keeps waiting until the target's
        // animation stops.
        while(Star.animation.isPlaying)
            yield return 0;

        seq.Kill();
        yield return new WaitForSeconds(0.3f);
    }
}
