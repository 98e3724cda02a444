using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs in the editor too, so Awake shows 0 in scene view.
/// </summary>
[ExecuteInEditMode]
public class UINumber : MonoBehaviour
{
    private const string _digitPrefix = "BattleDigit_";
	private const string _digitAnim = "BattleDigit_Focus";
	
    [SerializeField]
    private GameObject _container;
    [SerializeField]
    private List<tk2dSprite> _digits;

	/// <summary>
	/// Starts at -1 so the first SetNumber(0) is never skipped, because clamped values are never
	/// negative.
	/// </summary>
	private int _lastNumber = -1;
	
    void Awake()
    {
        SetNumber(0);
    }

	// Set the number to be formatted on the screen.
    public void SetNumber(int number)
    {
		// If it is the same number, return to not run unecessary code this frame.
		if(_lastNumber == number)
			return;
			
		// Checks min and max for the amount of digits.
        if (number < 0) number = 0;
        else if (number >= Mathf.Pow(10, _digits.Count)) number = (int)(Mathf.Pow(10, _digits.Count)-1);

        // Stores the clamped value. For example, with 3 digit sprites 1500 shows as 999.
        _lastNumber = number; // This means we will neeed to update the last number on the screen.
        
		// Separate the number into digits with a char array.
        char[] digits = number.ToString().ToCharArray();

		// Iterate each spriteGO to check if it is in the number, and activate and deactivate them
        for (int i = 0; i < _digits.Count; i++)
        {
            // Sprites beyond the number's length are hidden.
            _digits[i].gameObject.SetActive(i<digits.Length);
        }
        
		// Iterate each spriteGO in the number, and update their sprite on the "game screen" with an char[] index inverted order.
        for (int i = 0; i < digits.Length; i++)
        {
            // _digits[0] is the ones digit. For example, 472 gives _digits[0] = 2, [1] = 7 and [2]
            // = 4.
            _digits[i].spriteId = _digits[i].GetSpriteIdByName(_digitPrefix + digits[digits.Length-1 - i]);
			
			// Play the digit animation.
            _digits[i].gameObject.animation.Play(_digitAnim);
        }

        // The container goes back to this object's position first, so the offset below is not
        // added on every call.
        _container.transform.position = gameObject.transform.position;

        float distance = Vector3.Distance(_digits[0].transform.position, _digits[digits.Length - 1].transform.position);
        // Shifts right by half the span between the first and last shown digit to centre the
        // number.
        _container.transform.position -= new Vector3(-distance/ 2, 0, 0);
    }
}
