/*
 * Piece attachment that shows a letter; ModifyLetter stores the character and switches to the
 * sprite named after its upper-case form.
 */
using System;
using UnityEngine;

public class LetterPieceAttachment : PieceAttachment
{
	private char _letter;

	public char Letter
	{
		get
		{
			return _letter;
		}
	}

	public void ModifyLetter(char letter)
	{
		_letter = letter;
		_sprite.spriteId = _sprite.Collection.GetSpriteIdByName("PuzzlePieceBoss_" + letter.ToString().ToUpper());
	}

	public override void AttachTo(PieceBaseBehaviour p)
	{
		base.AttachTo(p);
	}
}
