/*
 * Plays a Spine animation on the serialized character, named after the given secretary animation
 * enum value.
 */
using UnityEngine;

public class CharacterController : MonoBehaviour {

	#region Editor Fields
	[SerializeField]
	private tk2dSpineAnimation _character;
	#endregion


	public void Init(TutorialState.SecretaryAnimationType animation)
	{
		_character.animationName = animation.ToString();
	}
}
