/// <summary>
/// Wat skill piece. Init shows its sprite and clears IsMatchable. Processing starts the manager's
/// selection skill in Wat mode instead of submitting a group.
/// </summary>
public class SpecialSkillWat : SpecialSkill {
		
	public override void Init(PieceBaseBehaviour p) {
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationSkillWat);
		
		p.IsMatchable = false;
	}	
	

	protected override void Processing(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition) {
		p.PzManager.PerformSelectionSkill(p, InGameData.SelectionMode.Wat);
	}	
}
