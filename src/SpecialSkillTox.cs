/// <summary>
/// Tox skill piece. Init sets a sprite animation and clears IsMatchable, without the shake effect.
/// </summary>
public class SpecialSkillTox : SpecialSkill {

	public override void Init (PieceBaseBehaviour p)
	{
		p.PGraphic.PlayAnimation(PieceGraphicBehaviour.PieceAnimation.Normal);
		p.PGraphic.PlaySpriteAnim(PieceConstants.AnimationSkillFla);
		
		p.IsMatchable = false;
	}	
}
