/*
 * Draws a value bar as a sliced sprite inside a container sprite, with an optional glow. SetupBar
 * derives the bar's full width and usable span from the container. SetValue maps a value between 0
 * and TotalBarValue onto a width between _min and that full width, and hides the bar at zero.
 * SetContainerSize rescales the container and reruns SetupBar.
 */
using UnityEngine;

public class UIBar : MonoBehaviour
{
	private const int _delta = 10;
	private const int _min = 20;

	[SerializeField]
	private int _barValue = 0;

	private int _totalBarValue = 100;
	
	[SerializeField]
	private tk2dSlicedSprite _bar = null;

	[SerializeField]
	private tk2dSlicedSprite _glow = null;

	[SerializeField]
	private tk2dSlicedSprite _barContainer = null;

	[SerializeField]
	private bool _enableGlow = false;

	private float _totalWidth;
	private int _lastbarValue = -1;

	public int TotalBarValue {
		get { return _totalBarValue; }
		set { _totalBarValue = value; }
	}

	public int Delta {
		get { return _delta; }
	}

	public int Min {
		get { return _min; }
	}

	public float BarLength {
		get { return _barContainer.dimensions.x; }
	}

	private void Awake()
	{
		SetupBar();
		SetValue(0);
		EnableGlow(_enableGlow);
	}
	
	public void SetupBar()
	{
		_bar.dimensions = new Vector2 (_barContainer.dimensions.x - _delta, _bar.dimensions.y);
		// Shifts the bar left by half its full width, relative to its current position;
		// SetContainerSize resets that position before calling this.
		_bar.transform.localPosition += new Vector3(-(_barContainer.dimensions.x - _delta) / 2, 0, 0);
		_totalWidth = _barContainer.dimensions.x - _delta - _min;
	}

	public void EnableGlow(bool enable)
	{
		if (_glow != null) {
			_glow.gameObject.SetActive(enable);
		}
	}

	public void SetValue(int barValue)
	{
		// Zero or less hides the bar and is always applied; a repeated positive value returns
		// early; values above TotalBarValue are clamped.
		if (barValue <= 0) {
			_bar.gameObject.SetActive (false);
			barValue = 0;
		} else if (barValue == _lastbarValue) {
			return;
		} else if (barValue > _totalBarValue) {
			_bar.gameObject.SetActive (true);
			barValue = _totalBarValue;
		} else {
			_bar.gameObject.SetActive (true);
		}
		
		_barValue = barValue;
		_lastbarValue = _barValue;

		// Example: a container of 210 gives _totalWidth 180, so value 50 of 100 gives 50*180/100 +
		// 20 = 110.
		float newWidth = barValue * _totalWidth / _totalBarValue + _min;

		_bar.dimensions = new Vector2 (newWidth, _bar.dimensions.y);
	}

	public void SetBarColor(Color c)
	{
		_bar.color = c;
	}

	public Color GetBarColor()
	{
		return _bar.color;
	}

	public void SetGlowColor(Color c)
	{
		if (_glow != null) {
			_glow.color = c;
		}
	}

    public void SetContainerSize(float newSize)
    {
        _barContainer.dimensions = new Vector2(_barContainer.dimensions.x * newSize, _barContainer.dimensions.y);
        this._bar.transform.localPosition = new Vector3(0, 0, -10);
		
		if (_glow != null) {
			this._glow.dimensions = this._barContainer.dimensions;
		}
		
		SetupBar();
		// Forgets the last value so the next SetValue redraws even when the value is unchanged.
		_lastbarValue = -1;
    }
}
