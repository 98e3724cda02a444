// Stand-in for NGUI's UIAtlas and UIFont: an atlas as its list of named sprites, a font with no glyphs (its art is not here).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "";
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name)
	{
		foreach (Sprite s in spriteList)
		{
			if (s.name == name)
			{
				return s;
			}
		}
		return null;
	}
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		Colored
	}

	/// <summary>
	/// The size the text prints at; with no glyphs nothing is printed.
	/// </summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		return Vector2.zero;
	}
}
