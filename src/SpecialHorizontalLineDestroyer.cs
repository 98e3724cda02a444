/// <summary>
/// Horizontal line destroyer. Processing walks columns 0 to 7 of its own row, itself included, and
/// calls ChainReaction on each piece into a fresh list. It then submits that list as one group at
/// the same chain position.
/// </summary>
public class SpecialHorizontalLineDestroyer : PieceSpecial {
	
	public override void Init(PieceBaseBehaviour p) {
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationHorizontaLinelDestroyer);
		
		p.IsMatchable = false;
	}
	
	protected override void Processing(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition) {
		RemobablePicesList list = new RemobablePicesList();
		
		for (int i = 0;i < 8;i++) {
			PieceBaseBehaviour pc = p.PzManager.PieceGrid[i][p.Row];
			pc.ChainReaction(p, list, chainPosition);
		}		
		
		p.PzManager.AddDestroyablePieceGroup(list, chainPosition, null);
	}	
}
