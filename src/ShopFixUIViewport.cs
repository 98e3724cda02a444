/*
 * Sets the viewport's fullSize from the screen's height-to-width ratio on wake.
 */
using UnityEngine;

public class ShopFixUIViewport : MonoBehaviour
{
	[SerializeField]
	private UIViewport _viewport;

	private float ratio;

	private void Awake()
	{
		this.ratio = (float)Screen.height * 1f / (float)Screen.width;
		if (this.ratio > 1.7f)
		{
			this._viewport.fullSize = 648f;
		}
		else
		{
			this._viewport.fullSize = 560f;
		}
	}
}
