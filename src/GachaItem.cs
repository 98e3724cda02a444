/*
 * Represents one item in the gacha machine row: it shows the spine animation for its rarity and
 * plays a named animation state. Rarity comes from a random roll or is set explicitly. Each change
 * reapplies the last state and loop flag to the newly visible animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaItem : MonoBehaviour 
{
	public enum AnimationState
	{
		gacha_00,
		gacha_01,
		gacha_02,
		gacha_03,
		gacha_04,
		gacha_FULL
	};

	public bool IsTheGacha
	{
		get
		{
			return _isTheGacha;
		}
		set
		{
			_isTheGacha = value;
		}
	}

	const int commonProbabilty 		= 45;
	const int uncommonProbabilty 	= 40;
	const int rareProbabilty 		= 10;
	const int superRareProbabilty 	= 5;

	[SerializeField] private tk2dSpineAnimation		_spineAnimationC	= null;
	[SerializeField] private tk2dSpineAnimation		_spineAnimationUC	= null;
	[SerializeField] private tk2dSpineAnimation		_spineAnimationR	= null;
	[SerializeField] private tk2dSpineAnimation		_spineAnimationSR	= null;

	bool _isTheGacha = false;
	CharacterDataModel.RarityType 	_type;
	List<tk2dSpineAnimation> 		_spineAnimations;
	bool 							_loop;
	AnimationState 					_currentAnimationState;

	private void Awake()
	{
		_spineAnimations = new List<tk2dSpineAnimation>();
		_spineAnimations.Add(_spineAnimationC);
		_spineAnimations.Add(_spineAnimationUC);
		_spineAnimations.Add(_spineAnimationR);
		_spineAnimations.Add(_spineAnimationSR);
	}

	public void SetType()
	{
		// Integer Random.Range excludes its upper bound, so prob is 1 to 100. The ranges are: 1-5
		// super rare, 6-15 rare, 16-55 uncommon, 56-100 common. For example, 12 gives rare.
		int prob = Random.Range(1, 101);
		if(prob <= superRareProbabilty)
		{
			SetType (CharacterDataModel.RarityType.SuperRare);
		}
		else
		if(prob <= superRareProbabilty+rareProbabilty)
		{
			SetType (CharacterDataModel.RarityType.Rare);
		}
		else
		if(prob <= superRareProbabilty+rareProbabilty+uncommonProbabilty)
		{
			SetType (CharacterDataModel.RarityType.Uncommon);
		}
		else
		{
			SetType (CharacterDataModel.RarityType.Common);
		}
	}

	public void SetType(CharacterDataModel.RarityType type)
	{
		_type = type;

		// Only the animation matching the rarity stays active; the reapplied state keeps it on the
		// same clip.
		_spineAnimations[0].gameObject.SetActive(_type == CharacterDataModel.RarityType.Common);
		_spineAnimations[1].gameObject.SetActive(_type == CharacterDataModel.RarityType.Uncommon);
		_spineAnimations[2].gameObject.SetActive(_type == CharacterDataModel.RarityType.Rare);
		_spineAnimations[3].gameObject.SetActive(_type == CharacterDataModel.RarityType.SuperRare);

		SetState(_currentAnimationState, _loop);
	}

	public void SetState(AnimationState state, bool loop)
	{
		// The list is indexed by the rarity value minus one, so rarity values must follow the
		// order built in Awake. The state's enum name, such as gacha_03, is used as the animation
		// name.
		_spineAnimations[(int)_type-1].animationName = state.ToString();
		_spineAnimations[(int)_type-1].loop			 = loop;
		_loop = loop;
		_currentAnimationState = state;
	}
}
