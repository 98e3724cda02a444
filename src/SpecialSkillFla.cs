/// <summary>
/// Fla skill piece. Init shows its skill sprite and clears IsMatchable.
/// </summary>
public class SpecialSkillFla : SpecialSkill {
		
	public override void Init (PieceBaseBehaviour p)
	{
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationSkillFla);
		
		p.IsMatchable = false;
	}	
}
