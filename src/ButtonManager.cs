/*
 * Holds shared UI button press state on a singleton: the button currently pressed, whether a press
 * is active, and whether long presses are allowed. Both Init and ResetButtonPress clear all three
 * fields and leave long presses disabled.
 */
using UnityEngine;
using System.Collections;
public class ButtonManager : Singleton<ButtonManager> {

	private UIButton _currentPressButton = null;
	private bool _buttonPress = false;
    /// <summary>
    /// Starts true, but Init and ResetButtonPress set it to false, so long presses stay off after
    /// either call until LongPressEnable is set again.
    /// </summary>
    private bool _longPressEnable = true;
	public bool ButtonPress {
		get{return _buttonPress;}
		set{_buttonPress = value;}
	}

	public bool LongPressEnable {
		get { return _longPressEnable; }
		set { _longPressEnable = value; }
	}

	public UIButton CurrentPressButton{
		get{return _currentPressButton;}
		set{_currentPressButton = value;}
	}

	//================================================================================
    // public
    //--------------------------------------------------------------------------------
    public IEnumerator Init() {

        _currentPressButton = null;
		_buttonPress = false;
        _longPressEnable = false;
        yield return 1;
    }

    public void ResetButtonPress() {
        _currentPressButton = null;
        _longPressEnable = false;
        _buttonPress = false;
    }
}
