/*
 * Snaps a vertical ScrollableList so that a chosen row rests at a fixed spot. targetIndex keeps up
 * to offset rows (capped at half the list) clear of either end. ConstrainToBounds moves the list
 * to y = -(targetIndex + traslation) * rowSize, either at once or through a SpringPosition. On
 * release, Press picks the target row from the current position and momentum. GetPage reads the
 * row back from the position, and ReadyCenterPosition reports when that row changes.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class CenteredScrollableList : ScrollableList
{

    private int _targetIndex;

    public float traslation = 0.5f;
    public int momentumMultiplier = 10;
    public int offset = 0;

    private int selectedIndex;

    private int targetIndex
    {
        get { return _targetIndex; }
        set
        {
            // Example: listLength 10 and offset 2 allow indices 2 to 7.
            _targetIndex = Mathf.Clamp(value, 0 + CalculateOffset(), listLength - 1 - CalculateOffset());
        }
    }

    protected override void Start()
    {
        targetIndex = _targetIndex;
        ConstrainToBounds(true);
    }

    private int CalculateOffset()
    {
        return Mathf.Min(offset, listLength / 2);
    }

    public override void GotoRow(int row)
    {
        base.GotoRow(row);
        targetIndex = row;
        ConstrainToBounds(true);
    }

    public override void ReloadData(int listLength)
    {
        base.ReloadData(listLength);
        targetIndex = _targetIndex;
        ConstrainToBounds(true);    
    }

    public override void SetListLength(int length)
    {
        base.SetListLength(length);
        targetIndex = _targetIndex;
        ConstrainToBounds(true);
    }

    public override void Press(bool isPressed)
    {
        base.Press(isPressed);

        // Current scroll position in pixels, moved back by traslation rows, so dividing by rowSize
        // gives the row under the snap point.
        float bottom = (-transform.localPosition.y) - (rowSize * traslation);

        if (!isPressed)
        {
            //if momentum
            if (Mathf.Abs(mMomentum.y) > 8)
            {
                //keep the momentum direction, but multiply the momentum velocity
                mMomentum.y = (Mathf.Sign(mMomentum.y)) * momentumMultiplier;
            }

            // Momentum above 8 was reduced to plus or minus momentumMultiplier. Example: rowSize
            // 100 and multiplier 10 shift the target by 10*10/100 = 1 row against the flick's
            // sign.
            targetIndex = Mathf.RoundToInt((bottom - mMomentum.y*10) / rowSize);

            targetIndex = Mathf.Clamp(targetIndex, 0, listLength - 1);

            currentMomentum.Normalize();
        }
    }

    public void SmoothGotoRow(int row)
    {
        // Aims at the row's centre: row 2 with rowSize 100 gives y -250.
        SmoothGotoPosition((-row * rowSize) - (rowSize / 2f));
    }

    private Tweener tweener;
    public void SmoothGotoPosition(float y)
    {
        // Stops any running tween so two tweens never drive localPosition together.
        if (tweener != null) tweener.Kill();

        tweener = HOTween.To(transform, 1f, "localPosition", new Vector3(transform.localPosition.x, y, transform.localPosition.z));
        mMomentum = Vector2.zero;

        //Disable the spring movement, or it will snap back to its start
        SpringPosition sp = GetComponent<SpringPosition>();
        if (sp != null)
        {
            sp.enabled = false;
        }
    }

    public override bool ConstrainToBounds(bool immediate)
    {
        Vector3 vector = transform.localPosition;

        // Example: targetIndex 3, traslation 0.5 and rowSize 100 give y -350. The method always
        // returns true.
        vector.y = -1f * (targetIndex + traslation) * rowSize;
        if (immediate)
        {
            transform.localPosition = vector;
        }
        else
        {
            SpringPosition sp = SpringPosition.Begin(gameObject, vector, 15f);
            sp.ignoreTimeScale = true;
        }
        return true;
    }

    public void SetPage(int index)
    {
        targetIndex = index;
        // Uses a fixed half row instead of traslation, so it lands where ConstrainToBounds would
        // only when traslation is 0.5.
        float trans = -1f * (targetIndex + 0.5f) * rowSize;
        this.transform.localPosition = new Vector3(transform.localPosition.x, trans, transform.localPosition.z);
    }

    public int GetPage()
    {
        // Inverse of ConstrainToBounds: y -350 with rowSize 100 and traslation 0.5 gives row 3.
        int result = Mathf.RoundToInt(-1f * ((transform.localPosition.y / rowSize) + traslation));
        return result;
    }

    public bool ReadyCenterPosition()
    {
        var page = GetPage();
        // Reports each change to a valid row once; selectedIndex starts at 0, so row 0 is not
        // reported until another row has been.
        if (selectedIndex != page && page >= 0 && page <= listLength-1)
        {
            selectedIndex = GetPage();
            return true;
        }
        else
        {
            return false;
        }
    }
}
