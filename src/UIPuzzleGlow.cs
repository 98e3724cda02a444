/*
 * Pulses a set of glow sprites and loops an alert sound while active. Play shows the sprites at
 * alpha 0.2 and starts a sequence whose completion callback rebuilds and replays it for as long as
 * the playing flag stays set. Stop only clears the flag and ends the sound, so the sprites are
 * hidden when the running sequence next completes.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;


public class UIPuzzleGlow : MonoBehaviour {

    [SerializeField] List<tk2dSprite> _glowSegments;
    float _glowDuration = 0.574f;
    bool _isPlaying = false;
    Sequence seq;
    AudioClip _audioAlert;
    AudioManager.RepeatingSfx _audioAlertLoop;

    void Start() {
        for(int i = 0; i < _glowSegments.Count; i++) {
            _glowSegments[i].Alpha = 0.2f;
            _glowSegments[i].gameObject.SetActive(false);
        }
        InitSfx();
    }

    /// <summary>
    /// Two yoyo loops of half the glow duration take every segment up to alpha 1 and back, so one
    /// pulse lasts 0.574 seconds before the completion callback fires.
    /// </summary>
    Sequence AnimationSequence() {
        Sequence seq = new Sequence(new SequenceParms()
            .Loops(2, LoopType.Yoyo)
            .OnComplete(GlowAnimationCB)
        );

        for(int i = 0; i < _glowSegments.Count; i++) {
            seq.Insert(0, HOTween.To(_glowSegments[i], _glowDuration / 2, new TweenParms().Prop("Alpha", 1).Ease(EaseType.EaseInOutSine)));
        }
        return seq;
    }

    public void Play() {
        if(!_isPlaying) {
            _isPlaying = true;

            // Killing the previous sequence keeps a restart during an unfinished pulse from
            // leaving two sequences animating the same sprites.
            if(seq != null) {
                seq.Kill();
            }
            for(int i = 0; i < _glowSegments.Count; i++) {
                _glowSegments[i].Alpha = 0.2f;
                _glowSegments[i].gameObject.SetActive(true);
            }
            GlowAnimation();
            if(_audioAlertLoop == null) {
                _audioAlertLoop = Singleton<AudioManager>.instance.PlayRepeatingSfx(_audioAlert, 0f);
            }
        }
    }

    public void Stop() {
        _isPlaying = false;
        if(_audioAlertLoop != null) {
            _audioAlertLoop.Stop(0f);
            _audioAlertLoop = null;
        }
    }

    void GlowAnimation() {
        if(_isPlaying) {
            seq = AnimationSequence();
            seq.Play();
        } else {
            for(int i = 0; i < _glowSegments.Count; i++) {
                _glowSegments[i].gameObject.SetActive(false);
            }
        }
    }

    void GlowAnimationCB() {
        GlowAnimation();
    }

    void InitSfx() {
        _audioAlert = (AudioClip)Resources.Load(ResourcesPath.SfxTimer, typeof(AudioClip));
    }

    void OnDestroy() {
        if(_audioAlertLoop != null) {
            _audioAlertLoop.Stop(0f);
        }
    }
}
