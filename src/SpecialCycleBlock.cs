/// <summary>
/// Cycle block. Init shows its sprite and clears IsMatchable; chain reactions use the PieceSpecial
/// behaviour.
/// </summary>
public class SpecialCycleBlock : PieceSpecial {	
	
	public override void Init(PieceBaseBehaviour p) {
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationCycleBlock);
		
		p.IsMatchable = false;
	}	
}
