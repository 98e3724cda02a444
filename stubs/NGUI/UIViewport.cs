// Stand-in for NGUI's UIViewport: fits this camera's rect between the screen points of topLeft and bottomRight as seen by
// sourceCamera, with an orthographic size of fullSize times the rect's height.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	private void Start()
	{
		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	private void LateUpdate()
	{
		if (topLeft == null || bottomRight == null || sourceCamera == null)
		{
			return;
		}

		Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
		Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
		Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
		camera.rect = rect;
		camera.orthographicSize = fullSize * rect.height;
	}
}
