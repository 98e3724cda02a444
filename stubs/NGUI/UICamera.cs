// Stand-in for NGUI's UICamera: turns the host's first touch (or the mouse) into OnPress, OnDrag and OnClick messages to the
// object whose collider it first hits through this camera.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	// A press that moves further than this many pixels is a drag, not a click.
	private const float CLICK_THRESHOLD = 10f;

	private GameObject mPressed;
	private Vector2 mLastPosition;
	private float mDragDistance;

	private void Update()
	{
		Vector2 position;
		bool down;
		bool up;
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			position = touch.position;
			down = touch.phase == TouchPhase.Began;
			up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
		}
		else
		{
			position = Input.mousePosition;
			down = Input.GetMouseButtonDown(0);
			up = Input.GetMouseButtonUp(0);
		}

		if (down)
		{
			RaycastHit hit;
			mPressed = Physics.Raycast(camera.ScreenPointToRay(position), out hit, Mathf.Infinity) ? hit.collider.gameObject : null;
			mLastPosition = position;
			mDragDistance = 0f;
			if (mPressed != null)
			{
				mPressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (mPressed != null && position != mLastPosition)
		{
			Vector2 delta = position - mLastPosition;
			mLastPosition = position;
			mDragDistance += delta.magnitude;
			mPressed.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}

		if (up && mPressed != null)
		{
			GameObject pressed = mPressed;
			mPressed = null;
			pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (mDragDistance < CLICK_THRESHOLD)
			{
				pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
