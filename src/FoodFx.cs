/*
 * Flies a pooled sprite from a given local position to the fixed local point (0, 380, 0) while
 * fading it out, then returns it to its pool. The duration is distance divided by a constant
 * speed, so every item moves at the same speed whatever its start.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class FoodFx : MonoBehaviour
{ 
    private GameObjectPool _gop;
    private tk2dSprite _sprite;

    private float _velocity = 650;

    #region Initialize
    private void Awake()
    {
        _sprite = GetComponent<tk2dSprite>();
    }
    #endregion

    #region Play
    public void Play(Vector3 position, GameObjectPool gop = null)
    {
        _gop = gop;

        gameObject.transform.localPosition = position;

        FlyUpSequence().Play();
    }
    #endregion

    #region Tween
    private Sequence FlyUpSequence()
    {
        Vector3 targetPosition = new Vector3(0, 380, 0);
        // Example: a start of (0, -270, 0) is 650 units from the target, which gives 1 second at
        // 650 units per second.
        float duration = (Vector3.Distance(gameObject.transform.localPosition, targetPosition)) / _velocity;
        // Reset to opaque because a pooled instance ended its last flight at alpha 0.
        _sprite.Alpha =  1;

        var sp = new SequenceParms();
        sp.OnComplete(FlyUpCompleteCallBack);
        Sequence s = new Sequence(sp);
        s.Append(HOTween.To(gameObject.transform, duration,
            new TweenParms().Prop("localPosition", targetPosition).Ease(EaseType.EaseInCirc)));
        // The fade starts at half the duration and lasts a full duration, so it outlasts the
        // movement; the sequence completes, and the object is released, only when the fade ends.
        s.Insert(duration / 2, HOTween.To(_sprite, duration, "Alpha",0));
        return (s);
    }
    #endregion

    #region CallBack
    private void FlyUpCompleteCallBack()
    {
        if (_gop != null)
        {
            _gop.Release(gameObject);
        }
    }
    #endregion
       
}
