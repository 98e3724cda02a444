/// <summary>
/// Dead block. Init also sets IsNeverMatchable, which UpdateState never resets, so IsMatchAllowed
/// stays false in every state.
/// </summary>
public class SpecialDeadBlock : PieceSpecial {
	
	public override void Init(PieceBaseBehaviour p) {
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationDeadBlock);
		
		p.IsMatchable = false;
		p.IsNeverMatchable = true;
	}
}
