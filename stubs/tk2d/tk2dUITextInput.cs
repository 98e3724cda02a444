// Stand-in for 2D Toolkit's tk2dUITextInput: the text, its label and cursor, and the on-screen keyboard it opened (none here
// unless the host sets one).
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	public tk2dTextMesh inputLabel;
	public GameObject cursor;
	public int maxCharacterLength = 30;
	public TouchScreenKeyboard Keyboard;

	private string _text = "";

	public string Text
	{
		get { return _text; }
		set
		{
			_text = value;
			inputLabel.text = _text;
			inputLabel.Commit();
			SetCursorPosition();
		}
	}

	/// <summary>
	/// Places the cursor after the label's text; the text has no printed size here, so it stays in place.
	/// </summary>
	public void SetCursorPosition()
	{
	}
}
