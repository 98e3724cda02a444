// Stand-in for NGUI's UIRoot, UIPanel, UIAnchor, UIDragObject, UIOrthoCamera and UIButtonMessage: the settings the game sets
// on them (nothing is laid out or drawn); UIButtonMessage sends its message.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 800;
}

public class UIPanel : MonoBehaviour
{
}

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		TopLeft,
		Center
	}

	public Camera uiCamera;
	public Side side = Side.Center;
}

public class UIDragObject : MonoBehaviour
{
	public Transform target;
}

public class UIOrthoCamera : MonoBehaviour
{
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	/// <summary>
	/// Sends functionName, with this object as its argument, to target (this object when none is set).
	/// </summary>
	protected void Send()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject go = (target != null) ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
