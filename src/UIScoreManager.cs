/*
 * Keeps the battle and food score widgets in step with game updates and, when partial scores are
 * on, shows a floating "+N" popup for each combo chain. Start fills the popup and combo-word
 * queues with two clones plus the scene prefab each, three per queue, all parented here.
 * UpdateScore is fed the running totals and combo count. In partial mode the widgets keep their
 * old values until the chain ends and the popup's fade-out calls back into
 * UpdateScoreUIComponents; otherwise they update on every new combo value.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// UIScoreManager
/// </summary>
public class UIScoreManager : MonoBehaviour {

    int _poolSize = 3;

    [SerializeField] UIScore _uIBattleScore;
    [SerializeField] UIScore _uIFoodScore;
    [SerializeField] UIPartialScore _partialScorePrefab;
    [SerializeField] UIComboWord _comboWordPrefab;

    Queue<UIPartialScore> _poolPartialScore;
    Queue<UIComboWord> _poolComboWord;

    UIPartialScore _currentPartialScore;
    UIComboWord _currentComboWord;

    int _combo = 0;
    bool _comboChainStarted;
    int _battleScore;
    int _foodScore;
    bool auxflag;

    bool _isUsingPartialScore = true;

    void Start() {
        _poolPartialScore = new Queue<UIPartialScore>();
        _poolComboWord = new Queue<UIComboWord>();
        // Loops _poolSize - 1 times because the prefab instance itself joins each queue after the
        // loop.
        for(int i = 0; i < _poolSize - 1; i++) {
            UIPartialScore partialScore = Instantiate(_partialScorePrefab) as UIPartialScore;
            partialScore.gameObject.transform.parent = transform;
            partialScore.gameObject.transform.position = _partialScorePrefab.transform.position;
            partialScore.Init(_poolPartialScore);
            partialScore.SendToPool();

            UIComboWord comboWord = Instantiate(_comboWordPrefab) as UIComboWord;
            comboWord.gameObject.transform.parent = transform;
            comboWord.gameObject.transform.position = _comboWordPrefab.transform.position;
            comboWord.Init(_poolComboWord);
            comboWord.SendToPool();
        }
        _partialScorePrefab.Init(_poolPartialScore);
        _partialScorePrefab.SendToPool();
        _comboWordPrefab.Init(_poolComboWord);
        _comboWordPrefab.SendToPool();
    }

    public void SetOnZero() {
        _uIBattleScore.SetScore(0);
        _uIFoodScore.SetScore(0);
        _battleScore = 0;
    }

    #region Public Functions
    public bool IsUsingPartialScore {
        get {
            return _isUsingPartialScore;
        }
        set {
            _isUsingPartialScore = value;
        }
    }

    public void UpdateScore(int battleScore, int foodScore, int combo) {
        name = "UIScoreManager: BS:" + battleScore + " , FS:" + foodScore + " Combo:" + combo;

        if(_isUsingPartialScore) {
            if(combo > 0 && (!_comboChainStarted || _currentPartialScore == null)) {
                _comboChainStarted = true;
                // Queue.Dequeue throws on an empty queue, which happens if every popup is still in
                // use.
                _currentPartialScore = _poolPartialScore.Dequeue();

                _currentPartialScore.gameObject.SetActive(true);
                _currentPartialScore.ShowPartialScore();
            }

            if(combo > 0 && combo != _combo && _comboChainStarted) {
                // The amount shown is measured from the score committed when the last chain ended,
                // so it grows over the chain: with 1000 committed, totals of 1200 then 1500 show
                // "+200" then "+500".
                _currentPartialScore.SetPartialScore(battleScore - _battleScore);
                _combo = combo;
            }

            if(combo == 0 && _comboChainStarted) {
                _comboChainStarted = false;
                // The widgets are not updated here; the stored totals reach them through the
                // callback once the popup has faded.
                StartCoroutine(_currentPartialScore.FadeOutPartialScore(_uIBattleScore.transform.position, UpdateScoreUIComponents));

                _battleScore = battleScore;
                _foodScore = foodScore;

                _currentPartialScore = null;
                _combo = 0;
            }
        } else {
            // Fades out any popup left over from a chain that began before partial scores were
            // switched off.
            if(_currentPartialScore != null) {
                StartCoroutine(_currentPartialScore.FadeOutPartialScore(_uIBattleScore.transform.position, UpdateScoreUIComponents));

                _battleScore = battleScore;
                _foodScore = foodScore;

                _currentPartialScore = null;
            }

            if(combo > 0 && !_comboChainStarted) {
                _comboChainStarted = true;
            }

            // A repeated combo value is ignored, so the widgets change only when the combo count
            // changes or the chain ends.
            if(combo > 0 && combo != _combo && _comboChainStarted) {
                _battleScore = battleScore;
                _foodScore = foodScore;
                UpdateScoreUIComponents();
                _combo = combo;
            }

            if(combo == 0 && _comboChainStarted) {
                _comboChainStarted = false;

                _battleScore = battleScore;
                _foodScore = foodScore;
                UpdateScoreUIComponents();

                _combo = 0;
            }
        }
    }
    #endregion

    #region Private Functions
    void UpdateScoreUIComponents() {
        _uIBattleScore.SetScore(_battleScore);
        _uIFoodScore.SetScore(_foodScore);
    }
    #endregion
}
