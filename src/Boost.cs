/*
 * Sets up a puzzle board before play according to a list of boost kinds: some refill the pieces of
 * the shared PuzzleManager grid, others only change its settings. ApplyBoost(List) runs each boost
 * in list order, so a later board-filling boost overwrites an earlier one. The random fill keeps
 * redrawing until the board has no ready-made match and at least one possible move.
 */
using System.Collections.Generic;
using UnityEngine;

public class Boost
{
    public enum BoostType
    {
        Normal = 0,
        Hardcoded = -1,
        FuryBoost = 157,
        Special = 158,
    }

    private bool[,] changesMatrix;
    private PuzzleManager _pzManager;

    public Boost(PuzzleManager pzManager)
    {
        _pzManager = pzManager;
    }

    public void ApplyBoost(List<BoostType> boosts)
    {
        // Reallocated on every call, so marks in changesMatrix never carry over between boost
        // lists; the first index runs over columns and the second over rows, as in PiecesMatrix.
        changesMatrix = new bool[_pzManager.TotalCol, _pzManager.TotalRow];

        for (int i = 0; i < boosts.Count; i++)
        {
            ApplyBoost(boosts[i]);
        }
    }

    public void ApplyTypesToPuzzle()
    {
        ApplyTypesToPuzzle(_pzManager.PieceTypes);
    }

    public void ApplyTypesToPuzzle(List<PieceBaseBehaviour.PieceType> types)
    {
        // Fills the whole grid, then asks PzCore whether the result is playable; if it is not, the
        // whole board is redrawn, for as long as the random draws keep failing.
        while (true)
        {
            for (int i = 0; i < _pzManager.TotalCol; i++)
            {
                for (int j = 0; j < _pzManager.TotalRow; j++)
                {
                    // Random.Range with int bounds excludes the upper bound, so the index runs
                    // from 0 to types.Count - 1.
                    _pzManager.PiecesMatrix[i, j].Type = types[Random.Range(0, types.Count)];
                    _pzManager.PiecesMatrix[i, j].IsColored = _pzManager.IsPieceTypeColoured[(int)_pzManager.PiecesMatrix[i, j].Type];
                }
            }
            if (_pzManager.PzCore.LookForMatches().Count == 0 && _pzManager.PzCore.ArePossibles())
                break;
        }
    }

    private void ApplyBoost(BoostType boost)
    {
        switch (boost)
        {
            case BoostType.Normal:
                BoostNormal();
                break;
            case BoostType.Hardcoded:
                BoostHarcoded();
                break;
            case BoostType.FuryBoost:
                BoostFuryBoost();
                break;
            case BoostType.Special:
                BoostSpecial();
                break;
        }

    }

    private void BoostNormal()
    {
        ApplyTypesToPuzzle();
    }

    private void BoostFuryBoost()
    {
        // Integer division rounds down, so a minimum of 5 becomes 2 and a minimum of 1 becomes 0.
        _pzManager.FuryMinimumCombo = _pzManager.FuryMinimumCombo / 2;
    }

    private void BoostSpecial()
    {
        _pzManager.EnableSpecialPiecesToDrop = true;
    }

    private void BoostHarcoded()
    {
        int[][] types = new int[_pzManager.TotalCol][];

        int j = _pzManager.TotalCol - 1;
        types[j--] = new int[7] { 3, 3, 2, 3, 3, 2, 4 };
        types[j--] = new int[7] { 1, 0, 3, 4, 2, 1, 3 };
        types[j--] = new int[7] { 3, 3, 4, 2, 4, 1, 3 };
        types[j--] = new int[7] { 0, 1, 2, 4, 3, 4, 4 };
        types[j--] = new int[7] { 3, 3, 1, 2, 4, 3, 3 };
        types[j--] = new int[7] { 0, 0, 2, 2, 4, 0, 1 };
        types[j--] = new int[7] { 3, 3, 2, 3, 0, 3, 4 };

        for (int i = 0; i < _pzManager.TotalCol; i++)
        {
            for (j = 0; j < _pzManager.TotalRow; j++)
            {
                // types is read as types[row][column], and each entry is an index into PieceTypes.
                // The row arrays were stored from index TotalCol - 1 downward, so the first array
                // written supplies the last row.
                _pzManager.PiecesMatrix[i, j].Type = _pzManager.PieceTypes[types[j][i]];
                _pzManager.PiecesMatrix[i, j].IsColored = _pzManager.IsPieceTypeColoured[(int)_pzManager.PiecesMatrix[i, j].Type];
            }
        }
    }

    // NO used
    private void AddSpecialBlocks(PieceBaseBehaviour.PieceType type, int totalAmount)
    {
        int count = 0;

        while (count != totalAmount)
        {
            int randRow = Random.Range(0, _pzManager.TotalCol);
            int randCol = Random.Range(0, _pzManager.TotalRow);
            if (changesMatrix[randRow, randCol] != true)
            {
                _pzManager.PiecesMatrix[randRow, randCol].Type = type;
                changesMatrix[randRow, randCol] = true;
                count++;
            }
        }

    }
}
