/*
 * Contract for piece behaviours that a PieceBaseBehaviour drives. Every method receives the piece
 * it acts on. Setup and data hooks come first, then chain-reaction hooks, then one handler for
 * each piece state from Entering through Ending. The two flags hold whether the piece is used and
 * whether it has attachments.
 */
using UnityEngine;

interface IPiece
{
    bool IsUsed { get; set; }
    bool HasAttachments { get; set; }

    void OnPreTypeChange(PieceBaseBehaviour p);

    void Init(PieceBaseBehaviour p);
    void SendData(PieceBaseBehaviour p, params int[] data);

    void ChainReaction(PieceBaseBehaviour p, PieceSpecial.RemobablePicesList pieces, int chainPosition);
    void Reaction(PieceBaseBehaviour p);

    void Entering(PieceBaseBehaviour p);
    void Normal(PieceBaseBehaviour p);
    void Selected(PieceBaseBehaviour p);
    void Swapping(PieceBaseBehaviour p);
    void Moved(PieceBaseBehaviour p);
    void DoingAction(PieceBaseBehaviour p);
    void WaitingToBeRemoved(PieceBaseBehaviour p);
    void WaitingToFall(PieceBaseBehaviour p);
    void Falling(PieceBaseBehaviour p);
    void Ending(PieceBaseBehaviour p);
}
