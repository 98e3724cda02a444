// Stand-in for NGUI's UIDraggableCamera, in the modified shape the game's lists derive from (virtual Awake, Start, Update,
// Press, Drag, CalculateConstrainOffset and ConstrainToBounds; protected mMomentum, mRoot, mTrans). Drags move the camera
// against the pointer; on release it keeps its momentum, then springs back inside the bounds of rootForBounds.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;
	public Vector2 scale = Vector2.one;
	public float momentumAmount = 35f;

	protected Transform mTrans;
	protected UIRoot mRoot;
	protected Vector2 mMomentum = Vector2.zero;

	private Camera mCam;
	private bool mPressed;

	public Vector2 currentMomentum
	{
		get { return mMomentum; }
		set { mMomentum = value; }
	}

	protected virtual void Awake()
	{
		mCam = camera;
		mTrans = transform;
		if (rootForBounds == null)
		{
			Debug.LogError(name + " needs the 'Root For Bounds' parameter to be set");
			enabled = false;
		}
	}

	protected virtual void Start()
	{
		for (Transform t = transform; t != null && mRoot == null; t = t.parent)
		{
			mRoot = (UIRoot)t.gameObject.Held(typeof(UIRoot));
		}
	}

	/// <summary>
	/// The world offset that would bring the colliders under rootForBounds inside the camera's view.
	/// </summary>
	public virtual Vector3 CalculateConstrainOffset()
	{
		if (rootForBounds == null || rootForBounds.childCount == 0)
		{
			return Vector3.zero;
		}

		Collider[] colliders = rootForBounds.GetComponentsInChildren<Collider>();
		if (colliders.Length == 0)
		{
			return Vector3.zero;
		}
		Bounds bounds = colliders[0].bounds;
		foreach (Collider c in colliders)
		{
			bounds.Encapsulate(c.bounds);
		}

		Vector3 bottomLeft = mCam.ScreenToWorldPoint(new Vector3(mCam.rect.xMin * Screen.width, mCam.rect.yMin * Screen.height, 0f));
		Vector3 topRight = mCam.ScreenToWorldPoint(new Vector3(mCam.rect.xMax * Screen.width, mCam.rect.yMax * Screen.height, 0f));
		return NGUIMath.ConstrainRect(bounds.min, bounds.max, bottomLeft, topRight);
	}

	/// <summary>
	/// Moves the camera back inside the bounds, at once or through a SpringPosition; false when it is already inside.
	/// </summary>
	public virtual bool ConstrainToBounds(bool immediate)
	{
		if (mTrans == null || rootForBounds == null)
		{
			return false;
		}

		Vector3 offset = CalculateConstrainOffset();
		if (offset.magnitude <= 0f)
		{
			return false;
		}

		Vector3 target = mTrans.position - offset;
		if (mTrans.parent != null)
		{
			target = mTrans.parent.InverseTransformPoint(target);
		}

		if (immediate)
		{
			mTrans.localPosition = target;
		}
		else
		{
			SpringPosition sp = SpringPosition.Begin(gameObject, target, 13f);
			sp.ignoreTimeScale = true;
		}
		return true;
	}

	public virtual void Press(bool isPressed)
	{
		if (rootForBounds == null)
		{
			return;
		}

		mPressed = isPressed;
		if (isPressed)
		{
			mMomentum = Vector2.zero;
			SpringPosition sp = GetComponent<SpringPosition>();
			if (sp != null)
			{
				sp.enabled = false;
			}
		}
		else
		{
			ConstrainToBounds(false);
		}
	}

	/// <summary>
	/// Moves the camera against the drag (in screen pixels, scaled to the root's manual height) and builds up momentum.
	/// </summary>
	public virtual void Drag(Vector2 delta)
	{
		if (mRoot != null && !mRoot.automatic)
		{
			delta *= (float)mRoot.manualHeight / Screen.height;
		}

		Vector2 offset = Vector2.Scale(delta, -scale);
		mTrans.localPosition += (Vector3)offset;
		mMomentum = Vector2.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
	}

	/// <summary>
	/// Once released, the camera glides on its momentum, which fades at a rate of 9 per second, staying inside the bounds.
	/// </summary>
	protected virtual void Update()
	{
		if (mPressed)
		{
			return;
		}

		float delta = Time.deltaTime;
		if (mMomentum.magnitude > 0.01f)
		{
			mTrans.localPosition += (Vector3)(mMomentum * (delta * 9f));
			mMomentum *= (float)System.Math.Exp(-9f * delta);
			if (!ConstrainToBounds(false))
			{
				SpringPosition sp = GetComponent<SpringPosition>();
				if (sp != null)
				{
					sp.enabled = false;
				}
			}
		}
		else
		{
			mMomentum = Vector2.zero;
		}
	}
}
