/*
 * Data record for a narrative dialogue: the event that triggers it, its screen corner, the
 * speaking character and a secretary animation, along with the inherited comparison rule.
 */
using UnityEngine;

public class NarrativeDataModel : ComparationDataModel {

	public enum Trigger
	{
		FIRST_ENTER_MAP = 1,
		BOSS_DEFEAT = 2,
		THINGIE_RESCUED = 3,
		CLICK_ON_BOSS = 4
	}

    public enum DialoguePosition
    {
        /// <summary>
        /// Only TopLeft is set explicitly; the others follow as 2, 3 and 4.
        /// </summary>
        TopLeft = 1,
        TopRight,
        BottomLeft,
        BottomRight
    }
	public enum CharacterType
	{
		DIGIT = 0
	}
	
	public Trigger narrativeTriger;
	public DialoguePosition position;
	public CharacterType character;
	public string actualValue = "0";
	public TutorialState.SecretaryAnimationType animation;
}
