/*
 * Drives one pooled score popup: the manager takes it from a shared queue, shows it, updates its
 * "+N" text as the combo grows, then fades it toward a target point. The fade coroutine puts the
 * text's position and alpha back, hides it, returns the popup to the queue and then runs the
 * caller's callback. Init must run first, because it stores the queue that SendToPool and the fade
 * use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;


/// <summary>
/// UIPartialScore
/// </summary>
public class UIPartialScore : MonoBehaviour {

    const string _wordAnimName = "Anim_CharacterScoreJelly";
    const string _partialScoraInAnimName = "Anim_CharacterScoreJelly";
    const string _partialScoraIncreaseAnimName = "Anim_MaxScore";

    /// sets in Editor!
    [SerializeField] tk2dTextMesh _partialScore;
    Vector3 _originalPos;
    Queue<UIPartialScore> _pool;
    string _word;

    public void Init(Queue<UIPartialScore> pool) {
        _partialScore.gameObject.SetActive(false);
        _originalPos = _partialScore.gameObject.transform.position;
        _pool = pool;
    }

    public void SendToPool() {
        _pool.Enqueue(this);
    }


    public void ShowPartialScore() {
        _partialScore.gameObject.SetActive(true);
        _partialScore.animation.Play(_partialScoraInAnimName);
    }

    public void SetPartialScore(int partialScoreValue) {
        _partialScore.gameObject.SetActive(true);
        // The "#,#" format groups thousands, so 1234 shows as "+1,234" with the culture's
        // separator, while a value of 0 formats to an empty string and leaves just "+".
        _partialScore.text = "+" + string.Format("{0:#,#}", partialScoreValue);
        _partialScore.Commit();
        _partialScore.animation.CrossFade(_partialScoraIncreaseAnimName);
    }

    public IEnumerator FadeOutPartialScore(Vector3 finalPos, Action cb) {
        float duration = 0.05f;

        Vector3 originalPos = _partialScore.transform.position;

        // Both tweens start at time 0, so the move and the fade run together over 0.05 seconds.
        Sequence seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));
        seq.Append(HOTween.To(_partialScore.gameObject.transform, duration, new TweenParms().Prop("position", finalPos).Ease(EaseType.Linear)));
        seq.Insert(0, HOTween.To(_partialScore, duration, new TweenParms().Prop("Alpha", 0).Ease(EaseType.Linear)));
        seq.Play();
        yield return StartCoroutine(seq.WaitForCompletion());
        _partialScore.Alpha = 1.0f;
        _partialScore.transform.position = originalPos;
        _partialScore.gameObject.SetActive(false);
        _pool.Enqueue(this);
        cb();
    }
}
