/*
 * Plays a skill effect that appears at a start point and then flies to a target. Play places and
 * scales the object, and half a second later StartProjectile turns it toward the target, tweens it
 * there at constant speed and plays the move clip. When that clip completes, EndProjectile runs
 * the end callback and destroys the object. Update fires the start callback once while the clip
 * plays. Both callbacks are set only through Play(cb1, cb2).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

[RequireComponent(typeof(tk2dSpriteAnimator))]
public class SkillFeedback : MonoBehaviour {

    public string moveAnimName;
    public string explosionAnimName;

    [SerializeField]
    private Vector3 _endPosition;
    [SerializeField]
    private Vector3 _explodePosition;
    [SerializeField]
    private float _explosionScale;
    [SerializeField]
    private float _velocity;
    [SerializeField]
    private List<GameObject> _listeners;

    private Action _cbStartProjectile;
    private Action _cbEndProjectile;
    private bool _calledCB;
    private bool _destroy;
    private int _angle;

    private Sequence _moveToTarget;

    private tk2dSpriteAnimator _animation;

    // Use this for initialization
    public void Awake()
    {
        _animation = GetComponent<tk2dSpriteAnimator>();
        _calledCB = false;
    }

    public void RegisterListener(GameObject obj)
    {
        this._listeners.Add(obj);
    }

    private void Update()
    {
        // Pressing S replays the effect from the current local position toward a point 50 units
        // along -z.
        if (Input.GetKeyUp(KeyCode.S))
        {
            Configure(this.transform.localPosition, this.transform.localPosition + new Vector3(0.0f, 0.0f, -50.0f), 5.0f, 200, 1);
            Play();
        }

        // _destroy is set in StartProjectile, so the start callback can fire only after launch,
        // and only once.
        if (_animation.IsPlaying(moveAnimName) && !_calledCB && _destroy && _cbStartProjectile != null)
        {
            Log.Warning("Calling cb " + _cbStartProjectile);
            _cbStartProjectile();
            _calledCB = true;
        }
    }

    public void Configure(Vector3 start, Vector3 end, float scale, float velocity, int angle = 1)
    {
        // The start point is kept in _explodePosition and the end point in _endPosition, which is
        // how Play and StartProjectile read them.
        _endPosition = end;
        _explodePosition = start;
        _explosionScale = scale;
        _velocity = velocity;
        _angle = angle;
    }

    public void StartProjectile()
    {
        Vector3 distVec = this._endPosition - this._explodePosition;
        float distance = distVec.magnitude;
        // Flight time comes from distance and speed: for example, 100 units at velocity 200 takes
        // 0.5 seconds.
        float time = distance / this._velocity;

        float rotation = Vector3.Angle(Vector3.up, distVec);
        gameObject.transform.Rotate(0, 0, -1 * _angle * rotation);

        _moveToTarget = new Sequence(new SequenceParms());

        _moveToTarget.Append(HOTween.To(gameObject.transform, time, new TweenParms().Prop("position", _endPosition).Ease(EaseType.Linear)));
        _moveToTarget.Play();


        if (moveAnimName != null)
        {
            // The completion handler is registered before the clip starts. With no move clip name,
            // nothing ever ends or destroys the object.
            _animation.AnimationCompleted = this.EndProjectile;
            _animation.Play(moveAnimName);
            _destroy = true;
        }
    }

    public void Play(Action cb1, Action cb2 = null)
    {
        _cbStartProjectile = cb1;
        _cbEndProjectile = cb2;
        Play();
    }

    public void Play()
    {
        gameObject.transform.position = this._explodePosition;
        // This multiplies the current scale, so two Play calls with scale 5 leave the object 25
        // times its original size.
        gameObject.transform.localScale *= _explosionScale;
        // Invoked by method name, so renaming StartProjectile silently stops the delayed launch.
        base.Invoke("StartProjectile", 0.5f);
    }

    /// <summary>
    /// The signature matches tk2dSpriteAnimator's completion delegate, so it can be assigned to
    /// AnimationCompleted.
    /// </summary>
    public void EndProjectile(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
    {
        if (_cbEndProjectile != null)
        {
            _cbEndProjectile();
        }
        gameObject.renderer.enabled = false;
        Destroy(gameObject);
    }

    public void OnDestroy()
    {
        if (_moveToTarget != null)
        {
            _moveToTarget.Kill();
        }
        gameObject.renderer.enabled = false;
        if (_animation)
            _animation.gameObject.SetActive(false);
    }
}
