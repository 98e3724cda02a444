/// <summary>
/// Base strategy for skill pieces. A chain reaction submits the group to AddDestroyablePieceGroup
/// and reports the piece's type through AddedRemovedSkillType. Processing does nothing by default.
/// </summary>
public class SpecialSkill : IPiece {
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
