/*
 * Shows a combo praise word and then returns itself to a shared pool. Init hides the word and
 * keeps the pool queue. SpecialWordCoroutine picks a sprite by combo tier, plays the jelly
 * animation forward and then in reverse, hides the word and enqueues itself again. A combo below
 * 10 shows nothing and goes straight back to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIComboWord : MonoBehaviour
{
    private const string _wordAnimName = "Anim_CharacterScoreJelly";

    [SerializeField]
    private tk2dSprite _specialWord;

    private Queue<UIComboWord> _pool;
    private string _word;
    private Vector3 _originalPos;

    public void Init(Queue<UIComboWord> pool)
    {
        _specialWord.gameObject.SetActive(false);
        _originalPos = _specialWord.gameObject.transform.position;
        _pool = pool;
    }

    public void SendToPool()
    {
        _pool.Enqueue(this);
    }

    public IEnumerator SpecialWordCoroutine(int combo)
    {
        // Tiers of 10 are checked from the highest down, so a combo of 45 gets En_LikeABoss.
        if (combo >= 80)
            _word = "En_Godlike";
        else if (combo >= 70)
            _word = "En_Inconcievable";
        else if (combo >= 60)
            _word = "En_FaceMelting";
        else if (combo >= 50)
            _word = "En_DeskFlipping";
        else if (combo >= 40)
            _word = "En_LikeABoss";
        else if (combo >= 30)
            _word = "En_Gadzooks";
        else if (combo >= 20)
            _word = "En_Wowzer";
        else if (combo >= 10)
            _word = "En_Geez";
        else
        {
            _pool.Enqueue(this);
            yield break;
        }
        _specialWord.SetSprite(_word);
        _specialWord.animation[_wordAnimName].speed = 1;
        _specialWord.animation[_wordAnimName].time = 0;
        _specialWord.gameObject.SetActive(true);
        _specialWord.animation.Play();
       
        while (_specialWord.animation.isPlaying)
            yield return 0;

        // Speed -1 with time set to the clip length plays the same clip from its end back to its
        // start.
        _specialWord.animation[_wordAnimName].speed = -1;
        _specialWord.animation[_wordAnimName].time = _specialWord.animation[_wordAnimName].length; 
        _specialWord.animation.Play();
        while (_specialWord.animation.isPlaying)
            yield return 0;
        _specialWord.gameObject.SetActive(false);
        _pool.Enqueue(this);
    }
}
