// Stand-in for NGUI's UIDragCamera: hands the presses and drags that UICamera sends to this object on to its draggable camera.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	private void OnPress(bool isPressed)
	{
		if (enabled && draggableCamera != null)
		{
			draggableCamera.Press(isPressed);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (enabled && draggableCamera != null)
		{
			draggableCamera.Drag(delta);
		}
	}
}
