/*
 * Pairs the digit timer with a bar, mirroring the remaining time and switching to the alert look
 * near the end. Init must run before StartTimer, because it records the bar's normal color, which
 * StartTimer restores.
 */
using UnityEngine;

public class UITimerBar : MonoBehaviour {

    [SerializeField] UITimer _uITimer;
    [SerializeField] UIBar _uIBar;

    bool _timeCountDownStarted;
    int _alertTime = 5;
    Color _alertColor = Color.red;
    Color _nomalColor = Color.red;

    public bool IsTimeEnd {
        get {
            return _uITimer.IsTimeEnd;
        }
    }

    public int CurrentTime {
        get {
            return _uITimer.CurrentTime;
        }
    }

    public int AlertTime {
        get {
            return _alertTime;
        }
        set {
            _alertTime = value;
        }
    }

    public bool Paused {
        get {
            // Only flips the local update flag; unlike SetPaused it leaves the underlying
            // countdown running.
            return !_timeCountDownStarted;
        }
        set {
            _timeCountDownStarted = !value;
        }
    }

    public void SetPaused (bool paused){
        _timeCountDownStarted = !paused;
        _uITimer.Pause(paused);
    }

    void Update() {
        if(_timeCountDownStarted) {
            _uIBar.SetValue(_uITimer.CurrentTime);

            // At zero the alert animation stops, but nothing here resets the alert color and glow
            // until StartTimer runs.
            if(_uITimer.CurrentTime <= 0) {
                _uITimer.StopAlertAnimation();
            } else if(_uITimer.CurrentTime <= _alertTime) {
                _uITimer.StartAlertAnimation();

                _uIBar.SetBarColor(_alertColor);
                _uIBar.SetGlowColor(_alertColor);
                _uIBar.EnableGlow(true);
            }
        }
    }

    public void Init(int totalTime) {
        _uITimer.Init(totalTime);

        _uIBar.TotalBarValue = totalTime;
        _uIBar.SetValue(totalTime);

        _nomalColor = _uIBar.GetBarColor();
    }

    public void StartTimer() {
        _uITimer.StartTimer();
        _uITimer.StopAlertAnimation();

        _uIBar.SetBarColor(_nomalColor);
        _uIBar.EnableGlow(false);

        _timeCountDownStarted = true;
    }

    public void ReduceTime(float amount) {
        _uITimer.ReduceTime(amount);
    }


}
