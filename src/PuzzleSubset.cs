/*
 * Holds one matched group of pieces and derives summary data from it. That data covers column and
 * row sums for a center cell, summed local positions for a center point, the cell of the most
 * recently moved piece, and a count of pieces matched both ways. It also picks the special piece
 * the match should create. The constructor gathers this data and picks the special type once.
 * AddPieces adds new pieces to the sums and center, but leaves the last cell, the shared count and
 * the special type unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleSubset
{ 
    private SubsetType _type;
    private List<PieceBaseBehaviour> _subset;

    private int _lastCol;
    private int _lastRow;
    private int _hasSharedPieces;
    private int _colSum;
    private int _rowSum;
    private Vector3 _center;
    private long _oldestMovedTime;
    private PieceBaseBehaviour.PieceType _specialPieceType;
    private PieceBaseBehaviour.PieceType _matchPieceType;
    private ExplosionFx.Fx _feedbackFx;
    
    public PuzzleSubset(SubsetType type, List<PieceBaseBehaviour> subset, ExplosionFx.Fx feedbackFx = ExplosionFx.Fx.Normal)
    {
        _type = type;
        _subset = subset;
        _center = Vector3.zero;
        _feedbackFx = feedbackFx;
        GetAndSetDataFromSubset(_subset, true);
        GetSpecialPieceType();
    }
    
    public enum SubsetType
    {
        HorizontalMatch,
        VerticalMatch,
        SpecialMatch
    }
    
    #region PROPERTIES
    public int CenterCol
    {
        // Integer division truncates before FloorToInt runs. For example, columns 2, 3 and 5 sum
        // to 10, and 10 / 3 gives 3.
        get { return (Mathf.FloorToInt(_colSum / _subset.Count)); } 
    }
    public int CenterRow
    {
        get { return (Mathf.FloorToInt(_rowSum / _subset.Count)); }
    }
    public ExplosionFx.Fx FeedbackFx
    {
        get { return _feedbackFx; }
        set { _feedbackFx = value; }
    }
    public int LastRow
    {
        get { return (_lastRow); }
    }
    public int LastCol
    {
        get { return (_lastCol); }
    }
    public Vector3 Center
    {
        // The average local position of the pieces, from the running sum of their positions.
        get { return (_center/_subset.Count); }
    }
    public int TotalPieces
    {
        get { return (_subset.Count); }
    }
    public bool HasSharedPieces
    {
        get { return (_hasSharedPieces > 0); }
    }
    public List<PieceBaseBehaviour> Subset
    {
        get { return _subset; }
    }
    public SubsetType Type
    {
        get { return (_type); }
    }
    public PieceBaseBehaviour.PieceType MatchPieceType
    {
        get { return _matchPieceType; }
    }
    public PieceBaseBehaviour.PieceType SpecialPieceType
    {
        get { return (_specialPieceType); }
    }
    #endregion

    public void AddPieces(List<PieceBaseBehaviour> subset)
    {
        GetAndSetDataFromSubset(subset);
        _subset.AddRange(subset);
    }

    private void GetAndSetDataFromSubset(List<PieceBaseBehaviour> subset, bool overrideOld = false)
    {
        for (int i = 0; i < subset.Count; i++)
        {
            // Runs only from the constructor. Because <= keeps the largest WasMovedTime, a later
            // piece with an equal time wins, and that piece sets LastCol and LastRow.
            if (overrideOld && _oldestMovedTime <= subset[i].WasMovedTime)
            {
                _lastCol = subset[i].Col;
                _lastRow = subset[i].Row;
                _oldestMovedTime = subset[i].WasMovedTime;
            }

            _colSum += subset[i].Col;
            _rowSum += subset[i].Row;
            _center += subset[i].gameObject.transform.localPosition;

            // A piece matched in both a column and a row marks where two matches cross;
            // HasSharedPieces is true once any is counted.
            if (overrideOld && subset[i].MatchedCol && subset[i].MatchedRow)
            {
                _hasSharedPieces++;
            }
        }

        // The match type comes from the first piece of the stored list, so horizontal and vertical
        // subsets need a non-empty list.
        if (_type == SubsetType.HorizontalMatch || _type == SubsetType.VerticalMatch)
        {
            _matchPieceType = _subset[0].Type;
        }
        else
        {
            _matchPieceType = PieceBaseBehaviour.PieceType.None;
        }
    }

    /// <summary>
    /// The order of checks matters. Special matches never create a piece, and five or more pieces
    /// give a cycle block before four is tested. A cross bomb needs a vertical match with a shared
    /// piece and fewer than four pieces.
    /// </summary>
    private void GetSpecialPieceType()
    {
        if (_type == SubsetType.SpecialMatch)
        {
            _specialPieceType = PieceBaseBehaviour.PieceType.None;
        }
        else if (TotalPieces > 4)
        {
            _specialPieceType = PieceBaseBehaviour.PieceType.SpecialCycleBlock;
        }
        else if (TotalPieces == 4)
        {
            // With four pieces, the first two sharing a column but not a row means the group is
            // stacked vertically, which gives the horizontal line destroyer. For example, (2,1)
            // and (2,2) qualify.
            if (_subset[0].Col == _subset[1].Col && _subset[0].Row != _subset[1].Row)
            {
                _specialPieceType = PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer;
            }
            else
            {
                _specialPieceType = PieceBaseBehaviour.PieceType.SpecialVerticalLineDestroyer;
            }
        }
        else if (_type == SubsetType.VerticalMatch && HasSharedPieces)
        {
            _specialPieceType = PieceBaseBehaviour.PieceType.SpecialCrossBomb;
        }
        else
        {
            _specialPieceType = PieceBaseBehaviour.PieceType.None;
        }
    }
}
