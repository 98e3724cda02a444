/*
 * Builds an 8 by 8 board of integer piece types and checks whether it holds any move pieces.
 * GeneratePuzzle fills the board with random types or with a fixed layout, then counts values
 * above _maxNormalType. If it counts one or none and MovesExist finds none, CreatePossibleMoves
 * writes 10 into two cells. MovesExist and DisplayMatrix read the board, so GeneratePuzzle must
 * run before either of them.
 */
using System;
using UnityEngine;

public class PuzzleTestObject
{
    const int _puzzleLength = 8;
    /// <summary>
    /// Types 0 to 6 are normal pieces, and any value above 6 counts as a move.
    /// </summary>
    const int _maxNormalType = 6;
    int[,] _piecesMatrix;

    public PuzzleTestObject()
    {
    }

    public class PuzzlePiece
    {
        public int type;
        public int col;
        public int row;

        public PuzzlePiece() { }
    }

    static int _noMatchMax = 2;
    public int[,] PiecesMatrix
    {
        get { return _piecesMatrix; }
    }

    public void GeneratePuzzle(bool test = false)
    {
        //////
        // Count the possible moves
        //////
        int numMoves = 0;

        // The board is indexed [col, row], and each call replaces the previous board.
        _piecesMatrix = new int[_puzzleLength, _puzzleLength];
        for (int col = 0; col < _puzzleLength; col++)
        {
            for (int row = 0; row < _puzzleLength; row++)
            {
                // Select color index.

                if (!test)
                    _piecesMatrix[col, row] = CreatePiece(col, row);
                else
                    _piecesMatrix[col, row] = CreatePiece(col, row, TestPuzzleTypeMatrix(col, row));

                // Example: a random 9 adds one to numMoves, while a 6 adds nothing.
                if (_piecesMatrix[col, row] > _maxNormalType)
                    ++numMoves;
            }
        }

        bool generateMatchingPuzzle = false;
        // We sometimes want a puzzle with pre-made moves..
        if (!generateMatchingPuzzle && numMoves <= 1)
        {
            //////
            // If there isn't a possible move, make one
            //////
            if (!MovesExist())
            {
                Debug.Log("No possible matches, starting over with new board");
                CreatePossibleMoves();
            }
        }

    }

    /// <summary>
    /// Rows are assigned from index 7 down to 0, so the first literal is row 7 and the lookup is
    /// [row][col]. For example, (col 0, row 7) returns 0. No entry is above 6, so in test mode
    /// numMoves stays 0 and two 10s are always added.
    /// </summary>
    int TestPuzzleTypeMatrix(int col, int row)
    {
        //0 is green, 1 blue, 2 orange, 3 pink, 4 purple, 5 red, 6 yellow and 10 is a bomb 
        int[][] puzzleTypeMatrix = new int[_puzzleLength][]; //testPuzzleTypeMatrix[row][col];

        int rowLen = _puzzleLength - 1;
        puzzleTypeMatrix[rowLen--] = new int[] { 0, 1, 3, 0, 3, 2, 3, 0 };
        puzzleTypeMatrix[rowLen--] = new int[] { 3, 4, 1, 2, 5, 4, 5, 1 };
        puzzleTypeMatrix[rowLen--] = new int[] { 2, 5, 3, 0, 3, 6, 0, 3 };
        puzzleTypeMatrix[rowLen--] = new int[] { 1, 0, 1, 5, 4, 2, 3, 6 };
        puzzleTypeMatrix[rowLen--] = new int[] { 5, 5, 4, 0, 6, 3, 5, 4 };
        puzzleTypeMatrix[rowLen--] = new int[] { 1, 2, 1, 3, 1, 4, 6, 2 };
        puzzleTypeMatrix[rowLen--] = new int[] { 4, 6, 0, 2, 4, 2, 5, 1 };
        puzzleTypeMatrix[rowLen--] = new int[] { 1, 5, 6, 4, 3, 6, 3, 6 };

        return puzzleTypeMatrix[row][col];
    }


    void CreatePossibleMoves()
    {
        // Unity's int Range excludes its upper bound, so col and row fall in 0 to 6. The two picks
        // can land on the same cell.
        int col = UnityEngine.Random.Range(0, _puzzleLength - 1);
        int row = UnityEngine.Random.Range(0, _puzzleLength - 1);
        _piecesMatrix[col, row] = 10;

        col = UnityEngine.Random.Range(0, _puzzleLength - 1);
        row = UnityEngine.Random.Range(0, _puzzleLength - 1);
        _piecesMatrix[col, row] = 10;
    }

    int CreatePiece(int col, int row)
    {
        // Returns a value from 0 to 10 inclusive, so roughly four in eleven draws count as moves.
        return UnityEngine.Random.Range(0, 11);
    }

    int CreatePiece(int col, int row, int type)
    {
        return type;
    }

    #region SCANNING LOGIC

    /// <summary>
    /// Stops at the first cell above 6. It returns false only after checking all 64 cells.
    /// </summary>
    public bool MovesExist()
    {
        for (int col = 0; col < _puzzleLength; col++)
        {
            for (int row = 0; row < _puzzleLength; row++)
            {
                if (_piecesMatrix[col, row] > _maxNormalType)
                    return true;
            }
        }
        return false;
    }

    #endregion

    void DisplayMatrix()
    {
        string matrix = "Matrix: \n";

        // Prints from the top row down, one log per row, and only the first log carries the
        // header.
        for (int row = _puzzleLength - 1; row >= 0; row--)
        {
            for (int col = 0; col < _puzzleLength; col++)
            {
                matrix += " " + _piecesMatrix[col, row];
            }
            Debug.Log(matrix);
            matrix = string.Empty;
        }
    }
}
