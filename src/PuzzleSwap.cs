/*
 * Tracks one swap of two pieces through a small state machine. Construction records both pieces'
 * cells and slots. Swap and Revert start the pieces moving to the other's or their own original
 * position. GetState moves Swapping or Reverting on to AfterSwap or AfterRevert once both pieces
 * report Moved. ApplySwap or ApplyRevert then writes the result into the shared board matrix.
 */
using UnityEngine;

public class PuzzleSwap
{
    public enum State
    {
        BeforeSwap,
        Swapping,
        AfterSwap,
        SwapApplied,
        Reverting,
        AfterRevert,
        Done
    }

    private State _state;
    private PieceBaseBehaviour _piece1;
    private PieceBaseBehaviour _piece2;

    private int _p1Col;
    private int _p1Row;
    private int _p2Col;
    private int _p2Row;

    private Vector3 _p1Slot;
    private Vector3 _p2Slot;

    private PieceBaseBehaviour[,] _piecesMatrix;

    #region PROPERTIES
    public PieceBaseBehaviour Piece1
    {
        get { return _piece1; }
    }
    public PieceBaseBehaviour Piece2
    {
        get { return _piece2; }
    }
    #endregion

    public PuzzleSwap(PieceBaseBehaviour[,] piecesMatrix, PieceBaseBehaviour piece1, PieceBaseBehaviour piece2)
    {
        _piece1 = piece1;
        _piece2 = piece2;
        
        _piecesMatrix = piecesMatrix;

        // The cells and slots are copied now, so Revert and the Apply methods use the starting
        // placement even if the pieces' own values change later.
        _p1Col = _piece1.Col;
        _p1Row = _piece1.Row;
        _p2Col = _piece2.Col;
        _p2Row = _piece2.Row;

        _p1Slot = _piece1.Slot;
        _p2Slot = _piece2.Slot;

        _state = State.BeforeSwap;
    }

    public State GetState()
    {
        // GetState has a side effect: it advances the state only when polled, and only from
        // Swapping or Reverting.
        if ((_state == State.Swapping)
            && (_piece1.State == PieceBaseBehaviour.PieceState.Moved)
            && (_piece2.State == PieceBaseBehaviour.PieceState.Moved))
        {
            _state = State.AfterSwap;
        }
        else if ((_state == State.Reverting) 
            && (_piece1.State == PieceBaseBehaviour.PieceState.Moved)
            && (_piece2.State == PieceBaseBehaviour.PieceState.Moved))
        {
            _state = State.AfterRevert;
        }
        return (_state);
    }

    public void Swap()
    {
        if (_piece1 == null || _piece2 == null) { return; }
        _piece1.SetPosition(_p2Col, _p2Row, _p2Slot, false);
        _piece2.SetPosition(_p1Col, _p1Row, _p1Slot, false);

        _state = State.Swapping;
    }

    public void Revert()
    {
        if (_piece1 == null || _piece2 == null) { return; }
        _piece1.SetPosition(_p1Col, _p1Row, _p1Slot, false);
        _piece2.SetPosition(_p2Col, _p2Row, _p2Slot, false);

        _state = State.Reverting;
    }

    public void ApplySwap()
    {
        if (_piece1 == null || _piece2 == null) { return; }
        // Writes each piece into the other's recorded cell. The matrix is the caller's array, held
        // by reference.
        _piecesMatrix[_p1Col, _p1Row] = _piece2;
        _piecesMatrix[_p2Col, _p2Row] = _piece1;

        _state = State.SwapApplied;
    }

    public void ApplyRevert()
    {
        if (_piece1 == null || _piece2 == null) { return; }
        // Restores the original cells and ends the swap in Done rather than a separate applied
        // state.
        _piecesMatrix[_p1Col, _p1Row] = _piece1;
        _piecesMatrix[_p2Col, _p2Row] = _piece2;

        _state = State.Done;
    }

    public void Done()
    {
        _state = State.Done;
    }
}
