/// <summary>
/// Base strategy for special pieces. A chain reaction hands the group to
/// PzManager.AddDestroyablePieceGroup and reports the piece's type as a removed skill. Processing
/// does nothing unless a subclass overrides it.
/// </summary>
public class PieceSpecial : IPiece {
	
	public override void ChainReaction (PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition)
	{
		RemoveSkillAndDestroyPiece(p, pieces, chainPosition);
	}
	
	protected override void Processing (PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition)
	{
	}	
	
	
	protected void RemoveSkillAndDestroyPiece(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition) {
		p.PzManager.AddDestroyablePieceGroup(pieces, chainPosition, null);
		p.PzManager.AddedRemovedSkillType(p.Type);
	}	
	
}
