/*
 * Shows the move count through a UINumber. Init stores the alert threshold and shows the starting
 * total, and SetMovesNumber updates the display.
 */
using UnityEngine;

public class UIMovesBar : MonoBehaviour
{
    [SerializeField]
    private UINumber _uINumber;
    [SerializeField]
    private int _moves;

    private int _movesAlert;
    private int _totalMoves;
    private Color _alertColor = Color.red;

    public void Init(int totalMoves, int movesAlert)
    {
        _movesAlert = movesAlert;
        _uINumber.SetNumber(totalMoves);
        SetMovesNumber(totalMoves);
    }

    public void SetMovesNumber(int moves)
    {
        _moves = moves;
        _uINumber.SetNumber(_moves);
    }
}
