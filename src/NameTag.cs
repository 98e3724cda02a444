/*
 * Plays a burst effect a given number of times at one world position. Each round shrinks the full
 * name tag from 7x to normal over 0.25 seconds, plays a sound, then swaps it for a non-looping
 * spine burst shown for 0.2 seconds. PlayAnimation sets IsPlaying before starting the coroutine,
 * so a caller polling IsPlaying, as MapSegment does, never sees false before the first round
 * starts.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class NameTag : MonoBehaviour 
{
    [SerializeField]
    GameObject _fullNameTag;
    [SerializeField]
    tk2dSpineAnimation _nameTagAnim;
    [SerializeField]
    AudioClip _sfxAddLevelPoints;

    const float _maxScale = 7.0f;
    const float _scaleTime = 0.25f;
    const string _animationName = "nametag_burst";
    const float _animationDuration = 0.2f;

    bool _isPlaying;

    public bool IsPlaying
    {
        get { return _isPlaying; }    
    }

	void Start () 
    {
        _fullNameTag.gameObject.SetActive(false);
        _nameTagAnim.gameObject.SetActive(false);
	}

    public void PlayAnimation(Vector3 endPosition, int repeat = 1)
    {
        _isPlaying = true;
        StartCoroutine(AnimationCoroutine(endPosition, repeat));
    }

    IEnumerator AnimationCoroutine(Vector3 endPosition, int repeat)
    {
        int i = 0;
        // With a repeat of zero or less the loop is skipped, and IsPlaying turns false within the
        // PlayAnimation call itself.
        while (i < repeat)
        {
            gameObject.transform.position = endPosition;
            gameObject.transform.localScale = Vector3.one * _maxScale;

            var seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));
            seq.Append(HOTween.To(gameObject.transform, _scaleTime, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear)));
            _fullNameTag.gameObject.SetActive(true);
            seq.Play();
            // Waits only the shrink duration, so the full tag is hidden just as the tween ends.
            yield return new WaitForSeconds(_scaleTime);
            Singleton<AudioManager>.instance.PlaySfx(_sfxAddLevelPoints);
            _fullNameTag.gameObject.SetActive(false);
    
            _nameTagAnim.gameObject.SetActive(true);
            _nameTagAnim.animationName = _animationName;
            _nameTagAnim.loop = false;
            yield return new WaitForSeconds(_animationDuration);            
            _nameTagAnim.state.ClearAnimation();
            _nameTagAnim.gameObject.SetActive(false);

            i ++;
        }
        _isPlaying = false;
    }
}
