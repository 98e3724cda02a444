/// <summary>
/// Bomb piece. Init shows the bomb sprite and clears IsMatchable, and Processing submits the
/// incoming pieces as one destroyable group at the given chain position.
/// </summary>
public class SpecialBomb : PieceSpecial {
	
	public override void Init(PieceBaseBehaviour p) {
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationBomb);
		
		p.IsMatchable = false;
	}
	
	protected override void Processing(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition) {
		p.PzManager.AddDestroyablePieceGroup(pieces, chainPosition, null);
	}
}
