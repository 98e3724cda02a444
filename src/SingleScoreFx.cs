/*
 * Shows a pooled "Chain xN" label for a piece, colored by chain position, that rises 10 units and
 * then fades. It returns to its pool when the tween ends. Start hides the label and fills the
 * color table, and Play activates the label and starts the sequence.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;

public class SingleScoreFx : MonoBehaviour
{
    #region Variable
    [SerializeField]
    private tk2dTextMesh _singleScore;
    
    private GameObjectPool _gop;

    private float _staticTime = 0.4f;
    private float _fadeOutTime = 0.4f; 

    private Vector3 _deltaUpPosition = new Vector3(0, 10, 0);

    /// <summary>
    /// Holds keys 0 to 6; chain positions outside that range use key 6's color.
    /// </summary>
    private Dictionary<int, Color> colorDict = new Dictionary<int, Color>();
    #endregion

    #region Initialize
    /// <summary>
    /// Play reads this table, so it relies on Start having run first.
    /// </summary>
    private void Start()
    {
        _singleScore.gameObject.SetActive(false);
        colorDict.Add(0, new Color(.96f, .95f, .93f));
        colorDict.Add(1, new Color(.96f, .95f, .93f));
        colorDict.Add(2, new Color(.96f, .95f, .93f));
        colorDict.Add(3, new Color(1f, .78f, 0f));
        colorDict.Add(4, new Color(0.13f, .90f, .93f));
        colorDict.Add(5, new Color(0.47f, 0.88f, 0.03f));
        colorDict.Add(6, new Color(0.7f, 0.36f, .98f));
    }
    #endregion

    #region Play
    public void Play(Vector3 position, int chainPosition, GameObjectPool gop = null)
    {
        _gop = gop;

        gameObject.transform.localPosition = position + new Vector3(0f, 0f, -50f);
        _singleScore.gameObject.SetActive(true);

        // For example, chain position 3 gets key 3's color, while position 9 is not a key and
        // keeps key 6's.
        Color color = colorDict[6];
        if (colorDict.ContainsKey(chainPosition))
        {
            color = colorDict[chainPosition];
        }

        _singleScore.color = color;
        // The newline puts "Chain" and the multiplier on separate lines.
        _singleScore.text = "Chain\nx" + chainPosition;
        _singleScore.Alpha = 0.75f;
        _singleScore.Commit();
        FlyUpSequence().Play();
    }
    #endregion

    #region Tween
    private Sequence FlyUpSequence()
    {
        Vector3 targetPosition = gameObject.transform.localPosition + _deltaUpPosition;

        var sp = new SequenceParms();
        sp.OnComplete(FlyUpCompleteCallBack);
        Sequence s = new Sequence(sp);
        //Look Up; pause; fade
        s.Insert(0, HOTween.To(gameObject.transform, _staticTime, "localPosition", targetPosition));
        // The fade starts after the 0.4 s rise and lasts 0.4 s, so the object is released at 0.8
        // s.
        s.Insert(_staticTime, HOTween.To(_singleScore, _fadeOutTime, "Alpha", 0));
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
