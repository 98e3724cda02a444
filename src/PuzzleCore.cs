/*
 * Finds lines of three or more same-type pieces in a column-by-row grid, and finds pieces that sit
 * one cell away from completing such a line. Init must run first: it keeps the caller's array by
 * reference, so SetPiece and RemovePiece edit that same array, and it records the column and row
 * counts every scan uses as bounds. LookForMatches walks runs with GetMatchHorizontal and
 * GetMatchVertical. GetPossibles, ArePossibles and LookForHint test every cell against four offset
 * patterns through MatchPattern, which checks each offset with MatchType and works in two shared
 * scratch lists.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class PuzzleCore
{
	#region LOCAL DATA

	/// <summary>
	/// At 2, runs of 3 or more count; it also drops the last two start positions from each scan,
	/// since a run starting there can't reach three.
	/// </summary>
	private const int _noMatchMax = 2; // A line needs more pieces than this to count as a match.

	/// <summary>
	/// Offsets are {column, row} from the start cell. In A1 the start and its right neighbour form
	/// a pair; each Need offset is a neighbour of the cell just left or just right of the pair,
	/// other than the pair itself, so a same-type piece there is one cell from completing three in
	/// a row.
	/// </summary>
	private static readonly int[,] _patternA1Must = new int[,] { { 1, 0 } };
	private static readonly int[,] _patternA1Need = new int[,] { { -2, 0 }, { -1, -1 }, { -1, 1 }, { 2, -1 }, { 2, 1 }, { 3, 0 } };
	/// <summary>
	/// A2 is the split pair X_X: its Need offsets are the cells above and below the gap at column
	/// +1.
	/// </summary>
	private static readonly int[,] _patternA2Must = new int[,] { { 2, 0 } };
	private static readonly int[,] _patternA2Need = new int[,] { { 1, -1 }, { 1, 1 } };
	/// <summary>
	/// The R patterns are A1 and A2 with column and row swapped, so they test vertical pairs.
	/// </summary>
	private static readonly int[,] _patternA1RMust = new int[,] { { 0, 1 } };
	private static readonly int[,] _patternA1RNeed = new int[,] { { 0, -2 }, { -1, -1 }, { 1, -1 }, { -1, 2 }, { 1, 2 }, { 0, 3 } };
	private static readonly int[,] _patternA2RMust = new int[,] { { 0, 2 } };
	private static readonly int[,] _patternA2RNeed = new int[,] { { -1, 1 }, { 1, 1 } };

	#endregion

	#region INTERFACE

	public PuzzleCore()
	{
	}

	public void Init(PieceBaseBehaviour[,] piecesMatrix)
	{
		_piecesMatrix = piecesMatrix;
		// Dimension 0 is the column count because every lookup indexes [col, row].
		_totalCol = _piecesMatrix.GetLength(0);
		_totalRow = _piecesMatrix.GetLength(1);
	}

	public PieceBaseBehaviour GetPiece(int col, int row)
	{
		// No bounds check: indices outside the grid throw IndexOutOfRangeException.
		return _piecesMatrix[col, row];
	}

	public void SetPiece(int col, int row, PieceBaseBehaviour piece)
	{
		_piecesMatrix[col, row] = piece;
	}

	public void RemovePiece(int col, int row)
	{
		// A null cell ends any run in the match scans and makes MatchPattern return nothing when
		// it is the start cell.
		SetPiece(col, row, null);
	}

	/// <summary>
	/// Returns vertical matches first, then horizontal ones; a piece in both a row run and a column
	/// run gets both flags and appears in two subsets.
	/// </summary>
	public List<PuzzleSubset> LookForMatches()
	{
		var horizontalsMatches = new List<PuzzleSubset>();
		var verticalsMatches = new List<PuzzleSubset>();

		// Horizontal

		for (var row = 0; row < _totalRow; row++)
		{
			// With 8 columns, starts run from 0 to 5; the last start, 5, still covers columns 5, 6
			// and 7.
			for (var col = 0; col < _totalCol - _noMatchMax; col++)
			{
				var pieces = GetMatchHorizontal(col, row);
				if (pieces.Count > _noMatchMax)
				{
					for (var i = 0; i < pieces.Count; i++)
					{
						pieces[i].MatchedRow = true;
					}
					horizontalsMatches.Add(new PuzzleSubset(PuzzleSubset.SubsetType.HorizontalMatch, pieces, ExplosionFx.Fx.Normal));
					// Skips past the run: a run of 4 found at column 2 sets col to 5, the loop
					// increment moves it to 6, and no piece of that run starts a second, shorter
					// match.
					col += pieces.Count - 1;
				}
			}
		}

		// Vertical

		for (var col = 0; col < _totalCol; col++)
		{
			for (var row = 0; row < _totalRow - _noMatchMax; row++)
			{
				var pieces = GetMatchVertical(col, row);
				if (pieces.Count > _noMatchMax)
				{
					for (var i = 0; i < pieces.Count; i++)
					{
						pieces[i].MatchedCol = true;
					}
					verticalsMatches.Add(new PuzzleSubset(PuzzleSubset.SubsetType.VerticalMatch, pieces, ExplosionFx.Fx.Normal));
					// Same skip as the horizontal scan, along the column.
					row += pieces.Count - 1;
				}
			}
		}

		verticalsMatches.AddRange(horizontalsMatches);
		return verticalsMatches;
	}

    /// <summary>
    /// Collects every piece in any hit of the four patterns at every cell; Distinct keeps one entry
    /// for a piece found by several hits.
    /// </summary>
    public List<PieceBaseBehaviour> GetPossibles()
    {
        var pieces = new List<PieceBaseBehaviour>();
        for (var col = 0; col < _totalCol; col++)
        {
            for (var row = 0; row < _totalRow; row++)
            {
                // Cells holding a piece that can't match are skipped; empty cells pass through,
                // and MatchPattern returns nothing for them.
                if ((_piecesMatrix[col, row] != null) && (!_piecesMatrix[col, row].IsMatchAllowed))
                {
                    continue;
                }
                pieces.AddRange(MatchPattern(col, row, _patternA1Must, _patternA1Need));
                pieces.AddRange(MatchPattern(col, row, _patternA2Must, _patternA2Need));
                pieces.AddRange(MatchPattern(col, row, _patternA1RMust, _patternA1RNeed));
                pieces.AddRange(MatchPattern(col, row, _patternA2RMust, _patternA2RNeed));
            }
        }
        return pieces.Distinct().ToList();
    }

    /// <summary>
    /// Same scan as GetPossibles, but it returns true at the first hit instead of building the full
    /// set.
    /// </summary>
    public bool ArePossibles()
    {
        for (var col = 0; col < _totalCol; col++)
        {
            for (var row = 0; row < _totalRow; row++)
            {
                if ((_piecesMatrix[col, row] != null) && (!_piecesMatrix[col, row].IsMatchAllowed))
                {
                    continue;
                }
                var pieces = MatchPattern(col, row, _patternA1Must, _patternA1Need);
                if (pieces.Count > 0)
                {
                    return true;
                }
                pieces = MatchPattern(col, row, _patternA2Must, _patternA2Need);
                if (pieces.Count > 0)
                {
                    return true;
                }
                pieces = MatchPattern(col, row, _patternA1RMust, _patternA1RNeed);
                if (pieces.Count > 0)
                {
                    return true;
                }
                pieces = MatchPattern(col, row, _patternA2RMust, _patternA2RNeed);
                if (pieces.Count > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps each hit as its own list, so the chosen hint is one coherent group of pieces.
    /// </summary>
    public List<PieceBaseBehaviour> LookForHint()
    {
        var possibles = new List<List<PieceBaseBehaviour>>();
        for (var col = 0; col < _totalCol; col++)
        {
            for (var row = 0; row < _totalRow; row++)
            {
                if ((_piecesMatrix[col, row] != null) && (!_piecesMatrix[col, row].IsMatchAllowed))
                {
                    continue;
                }
                var tmp = MatchPattern(col, row, _patternA1Must, _patternA1Need);
                if (tmp.Count > 0)
                {
                    possibles.Add(tmp);
                }
                tmp = MatchPattern(col, row, _patternA2Must, _patternA2Need);
                if (tmp.Count > 0)
                {
                    possibles.Add(tmp);
                }
                tmp = MatchPattern(col, row, _patternA1RMust, _patternA1RNeed);
                if (tmp.Count > 0)
                {
                    possibles.Add(tmp);
                }
                tmp = MatchPattern(col, row, _patternA2RMust, _patternA2RNeed);
                if (tmp.Count > 0)
                {
                    possibles.Add(tmp);
                }
            }
        }
        // Range with int arguments excludes the upper bound, so the index stays within the list;
        // the result is null when there is no hit.
        return possibles.Count == 0 ? null : possibles[UnityEngine.Random.Range(0, possibles.Count)];
    }

    #endregion

    #region INTERNAL LOGIC

    /// <summary>
    /// Returns the run of allowed same-type pieces from col rightward, start included, stopping at
    /// the grid edge, a null, a disallowed piece or a type change. An empty or disallowed start
    /// gives an empty list, and a lone piece gives a list of one.
    /// </summary>
    private List<PieceBaseBehaviour> GetMatchHorizontal(int col, int row)
	{
		var pieces = new List<PieceBaseBehaviour>();
		if ((_piecesMatrix[col, row] != null) && (_piecesMatrix[col, row].IsMatchAllowed))
		{
			pieces.Add(_piecesMatrix[col, row]);
			for (var i = 1; col + i < _totalCol; i++)
			{
				if ((_piecesMatrix[col, row] == null) || (_piecesMatrix[col + i, row] == null))
				{
					return pieces;
				}
				if ((_piecesMatrix[col + i, row].IsMatchAllowed) && (_piecesMatrix[col, row].Type == _piecesMatrix[col + i, row].Type))
				{
					pieces.Add(_piecesMatrix[col + i, row]);
				}
				else
				{
					return pieces;
				}
			}
		}
		return pieces;
	}

	/// <summary>
	/// Vertical twin of GetMatchHorizontal, walking toward higher rows.
	/// </summary>
	private List<PieceBaseBehaviour> GetMatchVertical(int col, int row)
	{
		var pieces = new List<PieceBaseBehaviour>();
		if ((_piecesMatrix[col, row] != null) && (_piecesMatrix[col, row].IsMatchAllowed))
		{
			pieces.Add(_piecesMatrix[col, row]);
			for (var i = 1; row + i < _totalRow; i++)
			{
				if ((_piecesMatrix[col, row] == null) || (_piecesMatrix[col, row + i] == null))
				{
					return pieces;
				}
				if ((_piecesMatrix[col, row + i].IsMatchAllowed) && (_piecesMatrix[col, row].Type == _piecesMatrix[col, row + i].Type))
				{
					pieces.Add(_piecesMatrix[col, row + i]);
				}
				else
				{
					return pieces;
				}
			}
		}
		return pieces;
	}

	/// <summary>
	/// On a hit, returns the matching Must pieces, every matching Need piece, then the start piece
	/// last; with onlyPossibles it returns only the Need pieces. It returns an empty list when the
	/// start cell is empty, no Must offset matches, or no Need offset matches.
	/// </summary>
	private List<PieceBaseBehaviour> MatchPattern(int col, int row, int[,] mustHave, int[,] needOne, bool onlyPossibles = false)
	{
        var pieces = new List<PieceBaseBehaviour>();
        // Cleared on entry because an early return below can leave the Must list filled.
        _mustHavePieces.Clear();
        _needOnePieces.Clear();
        if (_piecesMatrix[col, row] == null)
        {
            return new List<PieceBaseBehaviour>();
        }
        // Every offset is compared with the start piece's type; MatchType turns offsets that fall
        // off the grid into misses.
        var type = _piecesMatrix[col, row].Type;
        for (var i = 0; i < mustHave.GetLength(0); i++)
        {
            if (MatchType(col + mustHave[i, 0], row + mustHave[i, 1], type))
            {
                _mustHavePieces.Add(_piecesMatrix[col + mustHave[i, 0], row + mustHave[i, 1]]);
            }
        }
        if (_mustHavePieces.Count == 0)
        {
            return new List<PieceBaseBehaviour>();
        }
        for (var i = 0; i < needOne.GetLength(0); i++)
        {
            if (MatchType(col + needOne[i, 0], row + needOne[i, 1], type))
            {
                _needOnePieces.Add(_piecesMatrix[col + needOne[i, 0], row + needOne[i, 1]]);
            }
        }
        if (_needOnePieces.Count == 0)
        {
            return new List<PieceBaseBehaviour>();
        }
        if (onlyPossibles)
        {
            pieces.AddRange(_needOnePieces);
            _mustHavePieces.Clear();
            _needOnePieces.Clear();
            return pieces;
        }
        // A fresh list is returned, so callers keep their results after the scratch lists are
        // cleared.
        pieces.AddRange(_mustHavePieces);
        pieces.AddRange(_needOnePieces);
        pieces.Add(_piecesMatrix[col, row]);
        _mustHavePieces.Clear();
        _needOnePieces.Clear();
        return pieces;
    }

	/// <summary>
	/// True only for an in-grid, non-null, match-allowed piece of the given type.
	/// </summary>
	private bool MatchType(int col, int row, PieceBaseBehaviour.PieceType type)
	{
        if (col < 0 || col >= _totalCol || row < 0 || row >= _totalRow)
		{
			return false;
		}
		if (_piecesMatrix[col, row] == null)
		{
			return false;
		}
		if (!_piecesMatrix[col, row].IsMatchAllowed)
		{
			return false;
		}
		return _piecesMatrix[col, row].Type == type;
	}

	#endregion

	#region LOCAL LOGIC

	/// <summary>
	/// Stored as float; int indices are promoted for the bound comparisons.
	/// </summary>
	private float _totalCol = 0;
	private float _totalRow = 0;
	private PieceBaseBehaviour[,] _piecesMatrix;
	/// <summary>
	/// Scratch buffers for MatchPattern, reused across calls; their contents mean something only
	/// during one call.
	/// </summary>
	private List<PieceBaseBehaviour> _mustHavePieces = new List<PieceBaseBehaviour>();
	private List<PieceBaseBehaviour> _needOnePieces = new List<PieceBaseBehaviour>();

	#endregion
}
