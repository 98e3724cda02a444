/*
 * Plays the round banner shown while loading from puzzle to battle. Start picks the round sprite
 * from the next round number and plays the normal or final result animation; the coroutine waits
 * for that animation and for the match to enter battle, then tweens the banner to the battle
 * controller's round text position at a third of its scale and removes the loading popup.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System;

/// <summary>
/// This is the behaviour for the loader between puzzle to battle animation
/// </summary>
public class PuzzleToBattleLoadingBehaviour : MonoBehaviour {

	#region Editor Fields
	[SerializeField]
	private Animation _roundResultAnimation;

	[SerializeField] 
	private Animation _finalRoundResultAnimation;

	[SerializeField]
	private tk2dSprite _roundNumber;
	#endregion

	private const float ANIMATION_TIME = 0.7f;


	// Use this for initialization
	void Start () {
		Log.Warning("MatchManager CurrentMatchRound: " + MatchManager.instance.CurrentMatchRound);
		// The sprite name uses CurrentMatchRound + 1, e.g. round 0 selects En_Title1.
		int id = _roundNumber.GetSpriteIdByName("En_Title" + (MatchManager.instance.CurrentMatchRound + 1));
		_roundNumber.SetSprite(id);

		// Rounds above 1 use the final-round animation; e.g. round 2 picks it, rounds 0 and 1 do
		// not.
		if(MatchManager.instance.CurrentMatchRound > 1)
		{
			StartCoroutine(RoundResultCoroutine(_finalRoundResultAnimation));
		}
		else
		{
			StartCoroutine(RoundResultCoroutine(_roundResultAnimation));
		}


	}

	private IEnumerator RoundResultCoroutine(Animation animation)
	{
		animation.Play();
		
		while(animation.isPlaying)
		{
			yield return 0;
		}
		
		while(MatchManager.instance.state != MatchManager.State.inBattle){
			yield return 0;
		}

		SceneTransitionManager.GetCurrentSceneController<BattleController>((battleController)=>{
			if(battleController != null)
			{
				// X keeps the banner's world x, y is the round text position converted into this
				// object's local space, and z is 0.
				Vector3 finalPosition = 
							new Vector3(
									animation.gameObject.transform.position.x,
									this.transform.InverseTransformPoint(battleController.GetRoundTextPosition()).y,
									0);

				// A third of the x and y scale with z kept; e.g. (3, 3, 1) becomes (1, 1, 1).
				Vector3 finalScale = 
							new Vector3(
									animation.gameObject.transform.localScale.x/3,
									animation.gameObject.transform.localScale.y/3,
									animation.gameObject.transform.localScale.z);

				StartCoroutine(MoveRoundTextCoroutine(finalPosition, finalScale, animation,()=>{
					battleController.RemoveLoadingPopup();

				}));

			}
			else
			{
				Log.Error("PuzzleToBattleLoadingBehaviour. RoundResultCoroutine called. Imposible to get the BattleController");
			}
		});
	}

	private IEnumerator MoveRoundTextCoroutine(Vector3 finalPosition, Vector3 finalScale, Animation animation, Action cb)
	{
		Sequence seq = new Sequence();
		// Position and scale tweens both start at 0 and last ANIMATION_TIME, so they end together
		// before cb runs.
		seq.Insert(0, HOTween.To(animation.gameObject.transform, ANIMATION_TIME, "position", finalPosition));
		seq.Insert(0, HOTween.To(animation.gameObject.transform, ANIMATION_TIME, "localScale", finalScale));
		seq.Play();
		
		yield return StartCoroutine(seq.WaitForCompletion());

		cb();
	}
}
