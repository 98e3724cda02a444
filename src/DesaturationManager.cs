using UnityEngine;

/// <summary>
/// Greys a sprite out and gives it back its colour. CanDesaturate is true while the sprite shows
/// its own colour.
/// </summary>
public class DesaturationManager : MonoBehaviour
{
	private tk2dSprite _sprite;

	private Color _originalColor;

	private bool _canDesaturate = true;

	public bool CanDesaturate
	{
		get { return _canDesaturate; }
	}

	public void Desaturate(tk2dSprite sprite)
	{
		_sprite = sprite;
		_originalColor = sprite.color;
		// Rec. 601 luma of the colour, kept as a grey of the same brightness.
		float grey = _originalColor.r * 0.299f + _originalColor.g * 0.587f + _originalColor.b * 0.114f;
		sprite.color = new Color(grey, grey, grey, _originalColor.a);
		_canDesaturate = false;
	}

	public void ResetSaturation()
	{
		if (_sprite != null)
		{
			_sprite.color = _originalColor;
		}
		_canDesaturate = true;
	}
}
