/*
 * Shows the boss word as a row of text meshes that start grey and turn black as letters are
 * collected. It reports completion once every letter of the word has been enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class WordBossPaperSheet : MonoBehaviour
{
	/// <summary>
	/// Horizontal spacing per letter slot, used when centring the row.
	/// </summary>
	private const float							_characterSize = 45f;

	[SerializeField]
	List<tk2dTextMesh>							_characters;
	[SerializeField]
	GameObject									_container;

	private int									_charactersToComplete;
	private string								_word;
	private bool[]								_wordCharactersCheck;

	private Color 					_enabled = Color.black;
	private Color 					_disabled = new Color( 0.8f, 0.8f, 0.8f );

	public bool IsComplete
	{
		get
		{
			return _charactersToComplete == 0;
		}
	}

	/// <summary>
	/// Upper-cases the word and truncates it to the number of slots, then resets progress. It hides
	/// the slots beyond the word and shifts the container to centre the row.
	/// </summary>
	public void SetWord(string word)
	{

		_word = word.ToUpper();

		if( _word.Length > _characters.Count )
		{
			_word = _word.Substring( 0, _characters.Count );
		}

		_wordCharactersCheck = new bool[_word.Length];
		_charactersToComplete = _word.Length;

		for(int i = 0; i < _characters.Count; i++)
		{
			if(i < _word.Length)
			{
				_characters[i].color = _disabled;
				_characters[i].text = _word[i].ToString();
				_characters[i].Commit();
			}
			else
			{
				_characters[i].gameObject.SetActive(false);
			}
		}

		CenterWord();

		_container.SetActive( true );
	}

	/// <summary>
	/// Matches without regard to case and enables only the first unchecked occurrence, so BOOK
	/// needs two calls with O. A letter not in the word, or one whose occurrences are all checked,
	/// changes nothing.
	/// </summary>
	public void EnableCharacter(char character)
	{
		string letter = character.ToString().ToUpper();
		character = letter[0];

		for(int i = 0; i < _word.Length; i++)
		{
			if( _word[i] == character && !_wordCharactersCheck[i] )
			{
				_wordCharactersCheck[i] = true;
				_characters[i].color = _enabled;
				_characters[i].Commit();

				_charactersToComplete--;
				break;
			}
		}
	}

	private void CenterWord()
	{
		// Shifts the container left by half the distance between the first and last slot. For a
		// 5-letter word that is 22.5 times 4, or 90 units.
		_container.transform.position += new Vector3(-(_characterSize / 2) * (_word.Length - 1), 0, 0);
	}
}
