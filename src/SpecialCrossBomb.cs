/// <summary>
/// Cross bomb. Init shows the star sprite, clears IsMatchable and sets HasAttachments. Before its
/// type changes, it runs the base cleanup and removes any attached effect. Processing submits the
/// incoming pieces as one destroyable group.
/// </summary>
public class SpecialCrossBomb : PieceSpecial {
	
	public override void Init(PieceBaseBehaviour p) {
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationStar);
		p.IsMatchable = false;
		
		//assets
		p.HasAttachments = true;
	}	
	
	public override void OnPreTypeChange (PieceBaseBehaviour p)
	{
		base.OnPreTypeChange (p);
		
		//remove assets
		p.RemoveFx();
	}	
	
	protected override void Processing(PieceBaseBehaviour p, RemobablePicesList pieces, int chainPosition) {
		p.PzManager.AddDestroyablePieceGroup(pieces, chainPosition, null);
	}
}
