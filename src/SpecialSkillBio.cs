/// <summary>
/// Bio skill piece. Init shows its sprite, starts the shake effect animation and clears
/// IsMatchable.
/// </summary>
public class SpecialSkillBio : SpecialSkill {
		

	public override void Init (PieceBaseBehaviour p)
	{
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationSkillBio);
		p.PGraphic.EnableSkillEffectAnimation(true);
		
		p.IsMatchable = false;
	}		
		
}
