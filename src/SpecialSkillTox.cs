public class SpecialSkillTox : SpecialSkill {

	public override void Init (PieceBaseBehaviour p)
	{
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationSkillTox);
		
		p.IsMatchable = false;
	}	
}
