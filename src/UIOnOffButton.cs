using UnityEngine;

/// <summary>
/// An on/off setting shown as two buttons: while on, the off button is shown, and the other way
/// round. Pressing one switches to the other; the owner hooks the buttons' events for the setting.
/// </summary>
public class UIOnOffButton : MonoBehaviour
{
	[SerializeField]
	private tk2dButton _onButton;

	[SerializeField]
	private tk2dButton _offButton;

	public tk2dButton OnButton
	{
		get { return _onButton; }
	}

	public tk2dButton OffButton
	{
		get { return _offButton; }
	}

	public void Init(bool isOn)
	{
		_onButton.ButtonPressedEvent += delegate(tk2dButton source) { Show(true); };
		_offButton.ButtonPressedEvent += delegate(tk2dButton source) { Show(false); };
		Show(isOn);
	}

	private void Show(bool isOn)
	{
		_onButton.gameObject.SetActive(!isOn);
		_offButton.gameObject.SetActive(isOn);
	}
}
