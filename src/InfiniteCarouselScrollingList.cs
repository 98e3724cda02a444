using UnityEngine;

public class InfiniteCarouselScrollingList : ScrollableList
{
    public int layer = 2;

    public float startPos = 200f;
    float restartPos;
    float wrapThreshold;    // How far do we wait before we wrap the list

    private float speed = 0.2f;

    public bool hasInitialized = false;

    private int realListLength;

    private float windowWidth;

    public void SetSpeed(float spd)
    {
        Debug.Log("Setting speed to " + spd);
        speed = spd;
    }


    protected override void Start()
    {
        base.Start();
    
        // wrapThreshold uses listLength as it is when Start runs.
        restartPos = -1f * rowSize;
        wrapThreshold = (listLength - 2) * rowSize;
    }

    System.Action<Transform, int> _configure;

    public override void ReloadData(int length)
    {
        // An empty list is passed straight through and leaves hasInitialized unchanged.
        if (length == 0)
        {
            base.ReloadData(0);
            return;
        }

        // Get the window width
        Vector3 ls = transform.lossyScale;
        // Orthographic half-height, scaled by the aspect ratio to a half-width for horizontal
        // lists. s converts it to local units, so windowWidth is twice s.x.
        float ar = camera.orthographicSize;

        // If our window is 'wider'
        if (orientation == Orientation.Horizontal) ar *= camera.aspect;

        // Correct the screen box if we're not at full scale
        Vector3 s = new Vector3(1f / ls.x, 1f / ls.y, 1f / ls.z) * ar;

        Vector3 min = transform.localPosition - s;
        Vector3 max = transform.localPosition + s;

        realListLength = length;
        windowWidth = max.x - min.x;

        // Populate sufficient items as we need to fill the screen.. requires screen size to work properly
        // need to wrap to the next offset to keep our overlaps
        if (length * rowSize > windowWidth)
        {
            listLength = 3 * length;
        }
        else
        {
            listLength = (int)Mathf.Ceil(3 * windowWidth / rowSize);
        }

        base.ReloadData(listLength);

        hasInitialized = true;
    }

    public override void SetconfigureInstance(System.Action<Transform, int> configure)
    {
        _configure = configure;

        configureInstance = _ConfigureInstance;
    }

    private void _ConfigureInstance(Transform listItem, int index)
    {
        // Maps every copy back to its data index. With 4 items, row 9 shows item 1.
        int s = index % realListLength;
        _configure(listItem, s);
    }

    float lastUpdatePos;

    protected override void Update()
    {
        if (!hasInitialized)
        {
            return;
        }

        float position = transform.localPosition.y;
        float updatePos = position - (Time.deltaTime * speed);

        // Once scrolled past one data length plus a window, the list jumps forward by one data
        // length, so the same items stay on screen.
        if (updatePos < (-realListLength * rowSize) - windowWidth)
        {

            // Special case for looping back up to the top of the list
            // - we are repopulating with the same data and adjusting the item positions
            // so we need to reset back to the very top of our list
            if (Mathf.Abs(updatePos - restartPos) >= wrapThreshold)
            {
                updatePos = restartPos;
                Log.Debug("wrapped");
            }

            // Default wrap keeps the item offset the same
            updatePos += realListLength * rowSize;

            GotoPosition(updatePos);

            lastUpdatePos = updatePos;

        }
        else if (Mathf.Abs(lastUpdatePos - updatePos) > rowSize)
        {
            GotoPosition(updatePos);
            lastUpdatePos = updatePos;
        }
        else
        {
            float localSpeed = Time.deltaTime * speed;

            // Adjust for root scaling
            if (mRoot != null && !mRoot.automatic) localSpeed *= (float)mRoot.manualHeight / (float)Screen.height;
            Vector2 momentum = new Vector2(0f, localSpeed);
            Vector2 movement = Vector2.Scale(momentum, -scale);

            mTrans.localPosition += (Vector3)movement;
        }
    }
}
