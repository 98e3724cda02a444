/*
 * Keeps a scrolling list on screen through a draggable camera that moves along its parent's local
 * y. LateUpdate turns the camera's position, orthographic size and scale into a half-open range of
 * row indexes. Rows leaving that range go into a reuse queue, and rows entering it are placed by
 * AddInstance, which hands each one to configureInstance. Row i sits at y = -i*rowSize -
 * rowSize/2, so the list runs downward from topOffset. Horizontal mode rotates the camera and rows
 * by -90 degrees and remaps drags. GotoTop calls made before the first settle are queued and
 * replayed once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScrollableList : UIDraggableCamera {
	public enum Orientation {
		Vertical,
		Horizontal
	}

	public Orientation orientation = Orientation.Horizontal;

	public Transform rowPrefab;
	/// <summary>
	/// Divides camera positions into row indexes in LateUpdate, ReloadData and GotoPosition, so it
	/// must hold a non-zero value before any of them run.
	/// </summary>
	public float rowSize; // size in clip-space
	public int listLength;
	/// <summary>
	/// rowFirstIndex and rowLastIndex bound the half-open range [first, last) of rows that have
	/// instances, and rowInstances[k] holds row first + k.
	/// </summary>
	protected int rowFirstIndex;
	protected int rowLastIndex;
	public int visualizationOffset = 2; // +/- row indexes outside of window edge we'll initialize
	protected List<Transform> rowInstances = new List<Transform>();
	/// <summary>
	/// Rows parked by RecycleRow wait here and are handed out before any new prefab instance is
	/// made; this class never destroys them.
	/// </summary>
	protected Queue<Transform> reuseInstances = new Queue<Transform>();

	protected Action<Transform, int> configureInstance;

	protected float topOffset;

	GameObject overlay;
	/// <summary>
	/// Number of outstanding BlockList(true) calls; the overlay collider is on whenever it is above
	/// zero.
	/// </summary>
	int blockerCounter;
	public bool OverlayEnabled {
		get{
			if(overlay == null || overlay.collider == null)
				return false;
			return overlay.collider.enabled;
		}
	}

	protected override void Update ()
	{
		// While the overlay collider is enabled, the base class's per-frame update is skipped
		// until every block is released.
		if(this.enabled && !OverlayEnabled)
		    base.Update ();
	}

	protected override void Awake ()
	{
		base.Awake ();
		if (orientation == Orientation.Horizontal) {
			// Rotating the camera -90 degrees about z makes the vertically laid-out list scroll
			// sideways on screen; AddInstance gives rows the same rotation and Drag remaps deltas
			// to match.
			this.camera.transform.eulerAngles = new Vector3 (0, 0, -90);
		} 

		// The overlay comes from Resources, is parented under this camera at local z -35 and
		// starts with its collider off; BlockList toggles it later.
		overlay = UnityEngine.Object.Instantiate (Resources.Load("InvisibleOverlay", typeof(GameObject))) as GameObject;
		overlay.transform.parent = transform;
		overlay.transform.localPosition = new Vector3(0,0,-35);
		overlay.collider.enabled = false;
	}

	public override Vector3 CalculateConstrainOffset() {
		// Returns no correction while the camera is off screen.
		if(!this.camera.OnScreen())
			return Vector3.zero;

		// Get the size of the camera's view area in world space
		Vector3 camMin = new Vector3(this.camera.rect.xMin * Screen.width, this.camera.rect.yMin * Screen.height, 0);
		Vector3 camMax = new Vector3(this.camera.rect.xMax * Screen.width, this.camera.rect.yMax * Screen.height, 0);
		// The viewport rect's corners are scaled to pixels and converted to world space to get the
		// visible area.
		camMin = this.camera.ScreenToWorldPoint(camMin);
		camMax = this.camera.ScreenToWorldPoint(camMax);

		// With the camera rotated, the converted corners come out in the opposite order, so they
		// are swapped before use as min and max.
		if (orientation == Orientation.Horizontal) {
			Vector3 swapKeeper = camMin;
			camMin = camMax;
			camMax = swapKeeper;
		}

		// Determine whether the size of the camera's view area is larger than the size of the list in world space
		Vector3 min = this.transform.parent.TransformPoint(new Vector3(0, -rowSize * listLength, 0));
		// The list spans the parent's local y from -rowSize*listLength up to topOffset;
		// ConstrainRect returns the offset that pushes these bounds back against the camera edges.
		Vector3 max = this.transform.parent.TransformPoint(new Vector3(0, topOffset, 0));

		// If the bounds of the list overshoot the camera's clipping area, nudge it back so that the edge of the list hits the edge of the camera
		return (Vector3)NGUIMath.ConstrainRect(min, max, camMin, camMax);
	}

	public override void Drag (Vector2 delta)
	{
		if (orientation == Orientation.Horizontal) {
			// A drag of (x, y) becomes (y, -x), turning sideways finger motion into movement along
			// the rotated list axis.
			delta = new Vector2(delta.y, -delta.x);
			}

		base.Drag (delta);
	}

	public void SetRowSize(float size){
		this.rowSize = size;
	}

	public void SetTopOffset(float offset){
		this.topOffset = offset;
	}

	public List<Transform> GetRowInstances(){
		return rowInstances;
	}

	/// <summary>
	/// position indexes the current instances, not the list: index 0 is row rowFirstIndex.
	/// </summary>
	public Transform GetSpecificRowInstance(int position){
		if(position >= rowInstances.Count){
			return null;
		}

		return rowInstances[position];
	}

	virtual public void SetconfigureInstance(Action<Transform,int> configure){
		configureInstance = configure;
	}

	virtual public void SetListLength(int length){
		this.listLength = length;
		// SettleCamera only starts while the deferred-callback list still exists, so queued
		// GotoTop calls run at most once.
		if(camWaitingCallbacks != null){
			StartCoroutine(SettleCamera());
		}
	}

	virtual public void GotoRow(int row){
		// Centres the camera on the row, e.g. rowSize 100 and row 2 give y -250.
		GotoPosition(-row * rowSize - rowSize / 2);
	}

	virtual public void ReloadData(int listLength){
		// Every visible row returns to the reuse queue before the length changes, so
		// configureInstance runs afresh for each row that reappears.
		foreach(Transform t in rowInstances) {
			RecycleRow(t);
		}
		this.listLength = listLength;
		rowInstances.Clear();
		// Both indexes restart at the row nearest the camera, clamped into the new length; y -230
		// with rowSize 100 gives row 2, and the direct LateUpdate call below fills the empty
		// range.
		rowFirstIndex = rowLastIndex = Mathf.RoundToInt(Mathf.Clamp(-this.transform.localPosition.y / rowSize, 0, Mathf.Max(0, listLength - 1)));

		LateUpdate();

		if(camWaitingCallbacks != null && gameObject.activeInHierarchy){
			StartCoroutine(SettleCamera());
		}
	}

	virtual protected Transform AddInstance(int i) {
		Transform t;
		// Reused rows take priority; either way parent, position, scale and rotation are reset
		// from the prefab, so nothing of the old slot's placement carries over.
		if(reuseInstances.Count > 0){
			t = reuseInstances.Dequeue();
		}else{
			t = UnityEngine.Object.Instantiate(rowPrefab) as Transform;
		}

		float posX = rowPrefab.localPosition.x;
		float posY = rowPrefab.localPosition.y;
		posY = -i * rowSize - rowSize / 2;

		t.parent = this.transform.parent;
		t.localPosition = new Vector3(posX, posY, rowPrefab.localPosition.z);
		t.localScale = rowPrefab.localScale;

		if (orientation == Orientation.Horizontal) {
			t.eulerAngles = new Vector3(0, 0, -90);
		}

		// Drag components inside the row are pointed at this list so dragging a row scrolls the
		// list.
		foreach(UIDragCamera draggableCamera in t.GetComponentsInChildren<UIDragCamera>()) {
			draggableCamera.draggableCamera = this;
		}

		// Rows created while the list is inactive get their children deactivated as well.
		if(!gameObject.activeInHierarchy){
			t.gameObject.SetChildrenActiveRecursively(false);
		}

		if(configureInstance != null){
			configureInstance(t, i);
		}

		return t;
	}

	virtual protected void LateUpdate() {
		// Half the view's extent along the scroll axis is orthographicSize (times aspect in
		// horizontal mode) divided by the lossy scale, giving this transform's local units.
		Vector3 v = this.transform.lossyScale;
		float o = this.camera.orthographicSize;
		if(orientation == Orientation.Horizontal){
			o *= this.camera.aspect;
		}

		v = new Vector3(1 / v.x,1 / v.y,1 / v.z) * o;

		// camMax is the lower view edge and camMin the upper one in local y.
		Vector3 camMax = this.transform.localPosition - v;
		Vector3 camMin = this.transform.localPosition + v;

		// Example: y -250, half extent 200, rowSize 100, listLength 10 and visualizationOffset 2
		// give first = floor(0.5) = 0 and last = ceil(4.5 + 2) = 7, so rows 0 to 6 get instances;
		// the offset only extends the lower end.
		int newRowFirstIndex = Mathf.FloorToInt(Mathf.Clamp(-camMin.y / rowSize, 0, listLength));
		int newRowLastIndex = Mathf.CeilToInt(Mathf.Clamp(-camMax.y / rowSize + visualizationOffset, 0, listLength));

		if(newRowFirstIndex == rowFirstIndex && newRowLastIndex == rowLastIndex) return;

		// Recycle only what we need to and create new instances.
		while(rowFirstIndex < newRowFirstIndex && rowFirstIndex < rowLastIndex) {
			Transform t = rowInstances[0];
			RecycleRow(t);
			rowInstances.RemoveAt(0);
			rowFirstIndex ++;
		}
		while(rowLastIndex > newRowLastIndex && rowLastIndex > rowFirstIndex) {
			int nextTransformIndex = rowInstances.Count - 1;
			Transform t = rowInstances[nextTransformIndex];
			RecycleRow(t);
			rowInstances.RemoveAt(nextTransformIndex);
			rowLastIndex --;
		}
		while(rowFirstIndex > newRowFirstIndex) {
			rowFirstIndex --;
			// Inserting at 0 as first decrements keeps rowInstances[k] matched to row first + k.
			rowInstances.Insert(0, AddInstance(rowFirstIndex));
		}
		while(rowLastIndex < newRowLastIndex) {
			rowInstances.Add(AddInstance(rowLastIndex));
			rowLastIndex ++;
		}
	}

	public void GotoTop() {
		if(camWaitingCallbacks != null) {
			// Before the list first settles, the call is queued and replayed by SettleCamera.
			camWaitingCallbacks.Add(() => { GotoTop(); });
			return;
		}

		UIViewport viewPort = this.GetComponent<UIViewport>();

		// The viewport's corner transforms are mapped into rootForBounds space to measure the
		// visible size.
		Vector3 topLeft = viewPort.topLeft.TransformPoint (Vector3.zero);
		Vector3 bottomRight = viewPort.bottomRight.TransformPoint (Vector3.zero);
		topLeft = rootForBounds.InverseTransformPoint (topLeft);
		bottomRight = rootForBounds.InverseTransformPoint (bottomRight);

		float newY;

		if (orientation == Orientation.Horizontal) {
			// Both branches give topOffset minus half the viewport's extent along the scroll axis,
			// lining the view's top edge up with topOffset; horizontal mode measures along x
			// because of the rotation.
			newY = -(bottomRight.x - topLeft.x) / 2 + this.topOffset;
		} else {
			newY = (bottomRight.y - topLeft.y) / 2 + this.topOffset;
		}
		
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, newY, this.transform.localPosition.z);
		// Clearing momentum and disabling any SpringPosition keeps leftover motion from moving the
		// camera off the new position.
		mMomentum = Vector2.zero;
		SpringPosition sp = this.GetComponent<SpringPosition>();
		if (sp != null) sp.enabled = false;
	}

	public void GotoRowTop(int row) {
		GotoTop();
		// Starts from the top position and moves down whole rows, so that row's top edge meets the
		// view's top.
		GotoPosition(this.transform.localPosition.y - row * rowSize);
	}

	public void GotoPosition(float y) {
		this.transform.localPosition = new Vector4(this.transform.localPosition.x, y, this.transform.localPosition.z);
		// All rows are recycled and both indexes reset to the rounded, clamped row under y, so the
		// next LateUpdate rebuilds the visible range from scratch.
		int newRowFirstIndex = Mathf.RoundToInt(Mathf.Clamp(-y / rowSize, 0, Mathf.Max(0, listLength - 1)));

		foreach(Transform t in rowInstances) {
			RecycleRow(t);
		}
		rowInstances = new List<Transform>();
		rowFirstIndex = rowLastIndex = newRowFirstIndex;
		mMomentum = Vector2.zero;
		SpringPosition sp = this.GetComponent<SpringPosition>();
		if (sp != null) sp.enabled = false;
	}

	public float GetPosition() {
		return this.transform.localPosition.y;
	}

    public void ConstrainToBounds(){
        // Half view extent in local units, here using the parent's local scale.
        Vector3 v = new Vector3(this.camera.orthographicSize / (this.transform.parent.localScale.x) * this.camera.aspect
                                   , this.camera.orthographicSize / (this.transform.parent.localScale.y)
                                   , 0);
        Vector3 camMax = this.transform.localPosition - v;
        Vector3 camMin = this.transform.localPosition + v;

        float objMax = topOffset;
        float objMin = -listLength * rowSize;

        float res = 0;

        // A bottom edge below the list end moves the camera up, and a top edge above topOffset
        // moves it down; the latter wins if both hold. Example: topOffset 0, y 50, half height 200
        // give top 250 and res -250.
        if(camMax.y < objMin) {
			res = objMin - camMax.y;
		}
		if(camMin.y > objMax) {
			res = objMax - camMin.y;
		}
		this.transform.localPosition += new Vector3(0, res, 0);
    }

	protected void RecycleRow(Transform row) {
		float posX = row.localPosition.x;
		float posY = row.localPosition.y;
		// Recycled rows stay active; they are moved to local x 800 with y and z kept, then queued
		// for AddInstance.
		posX = 800.0f;
		row.localPosition = new Vector3(posX, posY, row.localPosition.z);
		reuseInstances.Enqueue(row);
	}

	List<Action> camWaitingCallbacks = new List<Action>();
	IEnumerator SettleCamera(){
		// The list is nulled before the callbacks run, so a GotoTop inside them executes at once,
		// and later SetListLength or ReloadData calls start no further settle.
		List<Action> theCallbacks = camWaitingCallbacks;
		camWaitingCallbacks = null;
		if(theCallbacks != null){
			foreach(Action a in theCallbacks){
				a();
			}
		}

		// Nothing is yielded before the callbacks, so they run inside the StartCoroutine call
		// itself.
		yield break;
	}


	public void EnableColliders(bool enable){
		// Recycled rows are included so reused rows come back with the same collider state.
		collider.enabled = enable;
		foreach(Transform t in rowInstances) {
			t.collider.enabled = enable;
		}
		foreach(Transform t in reuseInstances) {
			t.collider.enabled = enable;
		}
	}

	public void BlockList(bool enable){
		// increasing and decreasing this counter so that more than one block and unblock to the same list wont unblock it.
		if(overlay != null){
			if(enable){
				blockerCounter ++;
			}
			else{
				blockerCounter --;
				if(blockerCounter < 0){
					blockerCounter = 0;
				}
			}
			// An enabled overlay collider also makes OverlayEnabled true, which stops Update.
			overlay.collider.enabled = blockerCounter > 0;

			if(rowInstances.Count > 0){
				// The overlay takes the layer of the first visible row.
				overlay.layer = rowInstances[0].gameObject.layer;
			}
		}
	}

	/// <summary>
	/// Blocks the input of every current list, so that it doesnt receive touches.
	/// These are static because the method was created to stop the input of all current lists be it a old screen open under a popup for example or others.
	/// </summary>
	public static void BlockCurrentLists(){
		// FindObjectsOfType finds active lists only; each one's counter is raised, so each needs a
		// matching StopBlockingCurrentLists or BlockList(false).
		UnityEngine.Object[] lists = UnityEngine.Object.FindObjectsOfType(typeof(ScrollableList));
		if(lists == null){
			return;
		}
		for(int i = lists.Length - 1; i >= 0; i--){
			ScrollableList l = (ScrollableList) lists[i];
			l.BlockList(true);
		}
	}

	public static void StopBlockingCurrentLists(){
		UnityEngine.Object[] lists = UnityEngine.Object.FindObjectsOfType(typeof(ScrollableList));
		if(lists == null){
			return;
		}
		for(int i = lists.Length - 1; i >= 0; i--){
			ScrollableList l = (ScrollableList) lists[i];
			l.BlockList(false);
		}
	}
}
