/*
 * Drives a piece's visuals through three channels: legacy Animation clips cross-faded on
 * _animationGO, a tk2d sprite animator and sprite on _spriteAnimationGO, and the required
 * DesaturationManager for greying out. Awake caches these components, so both GameObjects must be
 * assigned before it runs.
 */
using UnityEngine;

[RequireComponent(typeof(DesaturationManager))]
public class PieceGraphicBehaviour : MonoBehaviour {
	
	public enum PieceAnimation { Normal, Bounce, Land, Highlighted }
	
	private const string _pieceAnimationNormal = "PuzzlePiece_Normal";
	private const string _pieceAnimationBounce = "PuzzlePiece_Bounce";
	private const string _pieceAnimationLand = "PuzzlePiece_Land";
	private const string _pieceAnimationHighlighted = "PuzzlePiece_Highlighted";
	private const string _pieceAnimationSkillShake = "Anim_SkillShakeEffect";
	
	[SerializeField] private GameObject _spriteAnimationGO;
	[SerializeField] private GameObject _animationGO;
	
	private tk2dSpriteAnimator _spriteAnim;
	private PieceAnimation _pieceAnim;
	private DesaturationManager _desaturation;
	private tk2dSprite _sprite;
	
	
	private void Awake() {
		_spriteAnim = _spriteAnimationGO.GetComponent<tk2dSpriteAnimator>();
		_desaturation = this.gameObject.GetComponent<DesaturationManager>();	
		_sprite = _spriteAnimationGO.GetComponent<tk2dSprite>();	
		
	}
	
	public GameObject PieceSprite {
		get { return _sprite.gameObject; }
	}
	
	/// <summary>
	/// An unlisted enum value leaves the clip name empty. The chosen clip is cross-faded rather
	/// than cut in, and the enum value is remembered.
	/// </summary>
	public void PlayAnimation(PieceAnimation anim) {
		string animName = string.Empty;
		
		switch(anim) {
		case PieceAnimation.Normal:
			animName = _pieceAnimationNormal;
			break;
		case PieceAnimation.Bounce:
			animName = _pieceAnimationBounce;
			break;	
		case PieceAnimation.Land:
			animName = _pieceAnimationLand;
			break;
		case PieceAnimation.Highlighted:
			animName = _pieceAnimationHighlighted;
			break;
		}
			
		_animationGO.animation.CrossFade(animName);
		_pieceAnim = anim;
	}	
	
	/// <summary>
	/// Skips the call when that clip is already playing, so repeated requests don't restart it.
	/// After a fresh Play it also clears any earlier pause.
	/// </summary>
	public void PlaySpriteAnim(string anim) {
		if (!_spriteAnim.IsPlaying (anim)) {
			_spriteAnim.Play(anim);
			_spriteAnim.Paused = false;
		}
	}
	
	public void StopSpriteAnim() {
		_spriteAnim.Stop ();
	}
	
	public void PauseSpriteAnim() {
		_spriteAnim.Pause ();
	}
	
	public int GetSpriteAnimFrame() {
		return _spriteAnim.CurrentFrame;
	}

	/// <summary>
	/// The early return reads CanDesaturate as true while the sprite is in colour, so a request
	/// that matches the current look does nothing.
	/// </summary>
	public void EnableColor(bool isColored) {
		if (_desaturation.CanDesaturate == isColored) {
			return;
		}
		
		if (isColored) {
			_desaturation.ResetSaturation ();
		} else {
			_desaturation.Desaturate (_sprite);
		}
	}

	/// <summary>
	/// Works on this GameObject's own Animation, not on _animationGO. Disabling cross-fades back to
	/// the normal clip.
	/// </summary>
	public void EnableSkillEffectAnimation(bool enable) {
		if (enable) {
			gameObject.animation.Play (_pieceAnimationSkillShake);
		} else {
			gameObject.animation.CrossFade (_pieceAnimationNormal);
		}
	}
}
