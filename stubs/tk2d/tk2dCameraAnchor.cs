// Stand-in for 2D Toolkit's tk2dCameraAnchor: holds the camera it anchors to (no layout is done).
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField]
	private Camera _anchorCamera;

	public Camera AnchorCamera
	{
		get { return _anchorCamera; }
		set { _anchorCamera = value; }
	}
}
