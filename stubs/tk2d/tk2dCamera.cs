// Stand-in for 2D Toolkit's tk2dCamera and tk2dCameraResolutionOverride: the camera and its resolution override's scale mode
// (nothing is rendered, so the mode only holds what the game sets).
using UnityEngine;

public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode
	{
		None,
		FitHeight
	}

	public AutoScaleMode autoScaleMode = AutoScaleMode.None;
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	private static tk2dCamera _instance;

	private tk2dCameraResolutionOverride _resolutionOverride = new tk2dCameraResolutionOverride();

	/// <summary>
	/// The zoom the game tweens; nothing is rendered, so it is only held.
	/// </summary>
	public float ZoomFactor = 1f;

	/// <summary>
	/// The first tk2dCamera awakened that still exists.
	/// </summary>
	public static tk2dCamera Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (tk2dCamera)Object.FindObjectOfType(typeof(tk2dCamera));
			}
			return _instance;
		}
	}

	public tk2dCameraResolutionOverride CurrentResolutionOverride
	{
		get { return _resolutionOverride; }
	}

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}
}
