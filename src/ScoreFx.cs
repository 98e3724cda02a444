/*
 * Shows a pooled "COMBO" label with a number that rises briefly and fades, then returns to its
 * pool. Awake hides both text meshes. Play shows them, sets text, color and alpha, commits them
 * and starts the tween. The sequence's completion callback releases the object.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;

public class ScoreFx : MonoBehaviour
{
    #region Variable
    [SerializeField]
    private tk2dTextMesh _comboWord;

    [SerializeField]
    private tk2dTextMesh _comboNumber;

    private GameObjectPool _gop;
    private List<Color> _colors;


    private float _staticTime = 0.25f;
    private float _fadeOutTime = 0.7f;

    private Vector3 _deltaUpPosition = new Vector3(0, 50, 0);
    
    #endregion
    #region Initialize
    private void Awake()
    {
        _comboWord.gameObject.renderer.enabled = false;
        _comboNumber.gameObject.renderer.enabled = false;
    }
    #endregion

    #region Play
    public void Play(Vector3 position, int n, GameObjectPool gop = null)
    {
        _comboWord.gameObject.renderer.enabled = true ;
        _comboNumber.gameObject.renderer.enabled = true;
        _gop = gop;

        // The -180 z offset differs from the -50 used by the explosion and chain-label effects.
        gameObject.transform.localPosition = position + new Vector3(0f, 0f, -180f);
        SetColor(n) ;
        _comboWord.text = "COMBO";
        _comboNumber.text  = n.ToString();
        _comboWord.Alpha = 0.85f;
        _comboNumber.Alpha = 0.85f;
        // Commit rebuilds the tk2d meshes so the new text, color and alpha take effect.
        _comboWord.Commit();
        _comboNumber.Commit();
        FlyUpSequence().Play();
    }
    #endregion

    #region Tween
    private Sequence FlyUpSequence()
    {
        // The target is 50 units above the position Play has just set.
        Vector3 targetPosition = gameObject.transform.localPosition + _deltaUpPosition;

        var sp = new SequenceParms();
        sp.OnComplete(FlyUpCompleteCallBack);
        Sequence s = new Sequence(sp);
        //Look Up; pause; fade
        s.Insert(0, HOTween.To(gameObject.transform, _staticTime, "localPosition", targetPosition));
        // Both fades start when the 0.25 s rise ends and last 0.7 s, so the sequence completes and
        // releases at 0.95 s.
        s.Insert(_staticTime, HOTween.To(_comboNumber, _fadeOutTime, "Alpha", 0));
        s.Insert(_staticTime, HOTween.To(_comboWord, _fadeOutTime, "Alpha", 0));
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

    private void SetColor(int n)
    {
        Debug.Log("the value is " + n);
        // The number's color band is chosen by threshold: below 5, 5 to 9, 10 to 19, 20 to 29, and
        // 30 or more. For example, a combo of 12 takes the third color, and negative values fall
        // in the first band.
        if (n < 5)
        {
            _comboNumber.color = new Color(0.9647059f, 0.9490196f, 0.9254902f);
        }
        else if (n < 10)
        {
            _comboNumber.color = new Color(1f, 0.7764706f, 0);
        }
        else if (n < 20)
        {
            _comboNumber.color = new Color(0.1294118f, 0.9019608f, 0.9294118f);
        }
        else if (n < 30)
        {
            _comboNumber.color = new Color(0.4745098f, 0.8823529f, 0.03529412f);
        }
        else
        {
            _comboNumber.color = new Color(0.7019608f, 0.3607843f, 0.9882353f);
        }
    }
     
     
   
}
