/*
 * Flies a sprite from a start point to a target and then plays an explosion there. Configure
 * stores the path, scale, speed and turn direction. Play turns the sprite to face along the path,
 * tweens it at constant speed and plays the start clip. When the tween completes, StartExplosion
 * notifies the listeners, enlarges the sprite and plays the explosion clip. Update then fires the
 * start callback once and, when the clip stops, the end callback, and destroys the object.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

[RequireComponent(typeof(tk2dSpriteAnimator))]
public class PVPFeedback : MonoBehaviour {

    public string startAnimName;
    public string explosionAnimName;

    [SerializeField]
    private Vector3 _startPosition;
    [SerializeField]
    private Vector3 _explodePosition;
    [SerializeField]
    private float _explosionScale;
    [SerializeField]
    private float _velocity;
    [SerializeField]
    private List<GameObject> _listeners;

    private Action _cbStartExplosion;
    private Action _cbEndExplosion; 
    private bool _calledCB;

    bool destroy;
    /// <summary>
    /// A sign multiplier for the rotation. Vector3.Angle is unsigned (0 to 180), so 1 or -1 picks
    /// the turn direction.
    /// </summary>
    int _angle; 

    private Sequence _moveToExplosion;

    private tk2dSpriteAnimator _animation;
    // Use this for initialization
    public void Awake() {

        _animation = GetComponent<tk2dSpriteAnimator>();
        _calledCB = false;
    }

    public void RegisterListener(GameObject obj)
    {
        this._listeners.Add(obj);
    }

    private void Update()
    {
        // Pressing P replays the effect from the current local position toward a point 50 units
        // along -z.
        if (Input.GetKeyUp(KeyCode.P))
        {
            Configure(this.transform.localPosition, this.transform.localPosition + new Vector3(0.0f,0.0f,-50.0f), 5.0f, 200, 1);
            Play();
        }

        // Fires the start callback once, and only after StartExplosion has set destroy.
        if(_animation.IsPlaying(explosionAnimName) && !_calledCB && destroy && _cbStartExplosion != null){
            _cbStartExplosion();
            _calledCB = true;
        }
        // When the explosion clip stops, the end callback runs and the object is destroyed. With
        // no explosion clip name, destroy stays false and nothing happens here.
        if (!_animation.IsPlaying(explosionAnimName) && destroy)
        {
            if (_cbEndExplosion != null)
            {
                _cbEndExplosion();
            }
            Destroy(gameObject);
        }
    }

    public void Configure(Vector3 start, Vector3 end, float scale, float velocity, int angle = 1)
    {
        _startPosition = start;
        _explodePosition = end;
        _explosionScale = scale;
        _velocity = velocity;
        _angle = angle;
    }

    public void Play()
    {      
        Vector3 distVec = this._explodePosition - this._startPosition;
        float distance = distVec.magnitude;
        // Flight time comes from distance and speed: for example, 100 units at velocity 200 takes
        // 0.5 seconds.
        float time = distance / this._velocity;

        float rotation = Vector3.Angle(Vector3.up,distVec);
        // Rotate is relative, so repeated Play calls add to the existing rotation.
        gameObject.transform.Rotate(0, 0, -1*_angle * rotation);

        gameObject.transform.position = this._startPosition;
        // StartExplosion runs when the sequence completes.
        _moveToExplosion = new Sequence(new SequenceParms().OnComplete(StartExplosion));

        _moveToExplosion.Append(HOTween.To(gameObject.transform, time, new TweenParms().Prop("position", _explodePosition).Ease(EaseType.Linear)));
        _moveToExplosion.Play();

        
        if(startAnimName != null){
        	_animation.Play(startAnimName);
        }
    }

    public void Play(Action cb1, Action cb2 = null)
    {
        _cbStartExplosion = cb1;
        _cbEndExplosion = cb2;
        Play();
    }

    public void StartExplosion()
    {
        foreach (GameObject obj in _listeners)
        {
            // Every listener receives OnReachedTarget before the scale-up and the explosion clip.
            obj.SendMessage("OnReachedTarget");
        }

        gameObject.transform.localScale *= _explosionScale;

        if (explosionAnimName != null)
        {
            _animation.Play(explosionAnimName);
            destroy = true;
        }
    }

    public void OnDestroy()
    {
        // Stops the tween so it no longer drives this transform after destruction.
        if(_moveToExplosion != null){
            _moveToExplosion.Kill();
        }
        gameObject.renderer.enabled = false;
        if(_animation)
            _animation.gameObject.SetActive(false);
    }
}
