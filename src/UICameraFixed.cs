/*
 * Switches the tk2d camera's resolution override to fit-height in Awake when the screen's
 * height-to-width ratio exactly equals currentRes; otherwise leaves it unchanged.
 */
using UnityEngine;

public class UICameraFixed : MonoBehaviour
{
	[SerializeField]
	private tk2dCamera _tk2dCamera;

	private float currentRes = 1.3333334f;

	private void Awake()
	{
		if (_tk2dCamera == null)
		{
			_tk2dCamera = this.gameObject.GetComponent<tk2dCamera>();
		}

		float aspectRatio = (float)Screen.height / (float)Screen.width;

		if(aspectRatio == currentRes && _tk2dCamera != null)
		{
			_tk2dCamera.CurrentResolutionOverride.autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
		}
	}
}
