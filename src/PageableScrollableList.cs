/*
 * Extends ScrollableList with one extra trailing row that requests the next page when it scrolls
 * into view. ReloadData and SetListLength add that row unless IsLastPage is set, and AddInstance
 * builds it as a loading row or a closing row. Update calls the pagination callback with the
 * current page number once the loading row's collider enters this object's camera frustum.
 * IsWaiting pauses both that check and the base update while a page loads.
 */
using System;
using UnityEngine;

public class PageableScrollableList : ScrollableList
{
	private int _realListLength;

	private int _page = 1;

	private bool _isLastPage;

	private Transform _loadingInstance;

	private Action<int> _paginationCallback;

	private bool _isWaiting;

	public Action<Transform, int> configureLoadingInstance;

	public bool IsLastPage
	{
		get
		{
			return _isLastPage;
		}
		set
		{
			_isLastPage = value;
		}
	}

	public bool IsWaiting
	{
		get
		{
			return _isWaiting;
		}
		set
		{
			_isWaiting = value;
		}
	}

	public virtual void SetconfigureLoadingInstance(Action<Transform, int> configure)
	{
		configureLoadingInstance = configure;
	}

	protected override void Update()
	{
		if (!_isWaiting)
		{
			// Clearing _loadingInstance first makes each loading row fire only once. With _page at
			// 1, the callback gets 1, and the next request gets 2.
			if (_loadingInstance != null && IsTransfromVisibleFromCamera(_loadingInstance))
			{
				_loadingInstance = null;
				if (_paginationCallback != null && !_isLastPage)
				{
					_paginationCallback(_page);
					_page++;
				}
			}
			base.Update();
		}
	}

	public override void ReloadData(int length)
	{
		_realListLength = length;
		// For example, 20 items on a non-last page give 21 rows, with index 20 being the loading
		// row.
		int lengthWithLoadingRow = length + ((!_isLastPage) ? 1 : 0);
		base.ReloadData(lengthWithLoadingRow);
	}

	public override void SetListLength(int length)
	{
		_realListLength = length;
		int lengthWithLoadingRow = length + ((!_isLastPage) ? 1 : 0);
		base.SetListLength(lengthWithLoadingRow);
	}

	protected override Transform AddInstance(int i)
	{
		if (i < _realListLength)
		{
			return base.AddInstance(i);
		}
		// Indices at or past the real data length hold the extra row.
		return (!_isLastPage) ? AddLoadingInstance(i) : AddLastInstance(i);
	}

	protected virtual Transform AddLoadingInstance(int i)
	{
		Transform transform;
		if (reuseInstances.Count > 0)
		{
			transform = reuseInstances.Dequeue();
		}
		else
		{
			transform = UnityEngine.Object.Instantiate(rowPrefab) as Transform;
		}
		transform.parent = base.transform.parent;
		float x = rowPrefab.localPosition.x;
		float y = rowPrefab.localPosition.y;
		// Centres the row half a row into its slot: with i at 20 and rowSize 10, y is -205.
		y = (float)(-i) * rowSize - rowSize / 2f;
		transform.parent = base.transform.parent;
		transform.localPosition = new Vector3(x, y, rowPrefab.localPosition.z);
		transform.localScale = rowPrefab.localScale;
		if (orientation == Orientation.Horizontal)
		{
			transform.eulerAngles = new Vector3(0f, 0f, -90f);
		}
		// Remembered so that Update can test this row's visibility each frame.
		_loadingInstance = transform;
		if (configureLoadingInstance != null)
		{
			configureLoadingInstance(transform, i);
		}
		return transform;
	}

	protected virtual Transform AddLastInstance(int i)
	{
		Transform transform = null;
		if (reuseInstances.Count > 0)
		{
			transform = reuseInstances.Dequeue();
		}
		else
		{
			transform = UnityEngine.Object.Instantiate(rowPrefab) as Transform;
		}
		float x = rowPrefab.localPosition.x;
		float y = rowPrefab.localPosition.y;
		y = (float)(-i) * rowSize - rowSize / 2f;
		_loadingInstance = null;
		transform.parent = base.transform.parent;
		transform.localPosition = new Vector3(x, y, rowPrefab.localPosition.z);
		transform.localScale = rowPrefab.localScale;
		if (orientation == Orientation.Horizontal)
		{
			transform.eulerAngles = new Vector3(0f, 0f, -90f);
		}
		// Unlike the loading row, the closing row is wired to drag this list, hidden when the list
		// is inactive, and configured through configureInstance like a normal row.
		UIDragCamera[] componentsInChildren = transform.GetComponentsInChildren<UIDragCamera>();
		foreach (UIDragCamera uIDragCamera in componentsInChildren)
		{
			uIDragCamera.draggableCamera = this;
		}
		if (!base.gameObject.activeInHierarchy)
		{
			transform.gameObject.SetChildrenActiveRecursively(false);
		}
		if (configureInstance != null)
		{
			configureInstance(transform, i);
		}
		return transform;
	}

	private bool IsTransfromVisibleFromCamera(Transform transform)
	{
		// Needs a camera on this object and a collider on the row. The collider's bounds are
		// tested against the camera's six frustum planes.
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(base.camera);
		return GeometryUtility.TestPlanesAABB(planes, transform.gameObject.collider.bounds);
	}

	public void ResetList()
	{
		// Restarts numbering at page 1 and allows the loading row again on the next reload or
		// length change.
		_isLastPage = false;
		_page = 1;
	}

	public virtual void SetPaginationCallback(Action<int> paginationCallback)
	{
		_paginationCallback = paginationCallback;
	}
}
