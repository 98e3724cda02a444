/*
 * Shows a countdown on a row of digit sprites and wraps the required CountDownTimer. Init stores
 * the total and draws it. StartTimer hands that total to the timer, with SetTimer as the tick
 * callback and TimeEnd, which sets the end flag.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[RequireComponent(typeof(CountDownTimer))]
public class UITimer : MonoBehaviour {

    public bool IsTimeEnd {
        get {
            return _isTimeEnd;
        }
    }

    public int CurrentTime {
        get {
            // Fractional time is truncated toward zero.
            return (int)_countDownTimer.CurrentTime;
        }
    }

    public void ReduceTime(float amount) {
        _countDownTimer.ReduceTime(amount);
    }

    const string _timerAnim = "Timer_TimerLow";
    const string _digitPrefix = "Large_";

    [SerializeField] List<tk2dSprite> _digits;

    bool _isTimeEnd;
    protected int _totalTime;

    CountDownTimer _countDownTimer;

    void Awake() {
        // Draws zeros before the timer component is looked up, which works because SetTimer never
        // touches it.
        SetTimer(0);
        _countDownTimer = (CountDownTimer)GetComponent(typeof(CountDownTimer));
    }


    public void Init(int totalTime) {
        _isTimeEnd = false;
        _totalTime = totalTime;
        SetTimer(_totalTime);
    }

    public void StartAlertAnimation() {
        gameObject.animation.Play(_timerAnim);
    }

    public void StopAlertAnimation() {
        gameObject.animation.Stop(_timerAnim);
    }

    public void StartTimer() {
        _isTimeEnd = false;
        _countDownTimer.StartCount(_totalTime, SetTimer, TimeEnd);
    }

    protected virtual void SetTimer(float time) {
        SetTimer((int)time);
    }

    /// <summary>
    /// The value is clamped to what the digits can show, then left-padded with zero sprites. With
    /// three digits, 1234 becomes 999, and 42 leaves one leading slot, so the sprites become
    /// Large_0, Large_4, Large_2.
    /// </summary>
    protected virtual void SetTimer(int time) {
        if(time < 0) {
            time = 0;
        } else if(time >= Mathf.Pow(10, _digits.Count)) {
            time = (int)(Mathf.Pow(10, _digits.Count) - 1);
        }

        char[] numbers = time.ToString().ToCharArray();

        int diff = _digits.Count - numbers.Length;
        for(int i = 0; i < diff; i++) {
            _digits[i].spriteId = _digits[i].GetSpriteIdByName(_digitPrefix + 0);
        }

        for(int i = diff; i < _digits.Count; i++) {
            _digits[i].spriteId = _digits[i].GetSpriteIdByName(_digitPrefix + numbers[i - diff]);
        }
    }

    void TimeEnd() {
        _isTimeEnd = true;
    }

    public void Pause(bool paused){
        _countDownTimer.Pause(paused);
    }
}
