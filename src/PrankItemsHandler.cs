using System.Collections;
using UnityEngine;

/// <summary>
/// Applies the prank items the opponent throws at the player in a PVP round. Each one flies from
/// the opponent's panel to the board and, once it lands, runs its effect on the puzzle for
/// _effectDuration seconds. One effect runs at a time: a new one ends the last.
/// </summary>
public class PrankItemsHandler : MonoBehaviour
{
	[SerializeField]
	private float _effectDuration = 10f;

	private GameObject _feedbackPrefab;

	private UIPlayerBattleStats _opponent;

	private PuzzleManager _puzzleManager;

	private PVPComponent _pvp;

	private PVPItemBase.ItemType _incomingItem = PVPItemBase.ItemType.None;

	private PVPItemBase.ItemType _currentEffect = PVPItemBase.ItemType.None;

	public void Init(GameObject feedbackPrefab, UIPlayerBattleStats opponent, PuzzleManager puzzleManager)
	{
		_feedbackPrefab = feedbackPrefab;
		_opponent = opponent;
		_puzzleManager = puzzleManager;
	}

	public PVPItemBase.ItemType GetCurrentEffect()
	{
		return _currentEffect;
	}

	public void OpponentUseItem(PVPItemBase.ItemType item, PVPComponent pvp)
	{
		_pvp = pvp;
		_incomingItem = item;

		PVPFeedback projectile = ((GameObject)Instantiate(_feedbackPrefab)).GetComponent<PVPFeedback>();
		projectile.transform.parent = pvp.transform.parent;
		projectile.Configure(_opponent.transform.position, _puzzleManager.transform.position, 1f, 3000f, -1);
		// OnReachedTarget below is the landing.
		projectile.RegisterListener(gameObject);
		Singleton<AudioManager>.instance.PlaySfx(pvp.AudioPVPItemProjectileReceive);
		projectile.Play();
	}

	private void OnReachedTarget()
	{
		EndGame();
		_currentEffect = _incomingItem;
		Singleton<AudioManager>.instance.PlaySfx(_pvp.AudioPVPItemReceive);
		SetEffect(_currentEffect, true);
		StartCoroutine(EffectTimeCoroutine());
	}

	private IEnumerator EffectTimeCoroutine()
	{
		yield return new WaitForSeconds(_effectDuration);
		EndGame();
	}

	/// <summary>
	/// Ends the running effect, if any, and puts the puzzle back as it was.
	/// </summary>
	public void EndGame()
	{
		StopAllCoroutines();
		if (_currentEffect != PVPItemBase.ItemType.None)
		{
			SetEffect(_currentEffect, false);
		}
		_currentEffect = PVPItemBase.ItemType.None;
	}

	private void SetEffect(PVPItemBase.ItemType item, bool on)
	{
		switch (item)
		{
		case PVPItemBase.ItemType.ColourBlindness:
			// Every piece greys out, on the board and as it drops; PVPComponent.GotMatch gives a
			// piece type its colour back once it is matched.
			_puzzleManager.IsColored = !on;
			for (int i = 0; i < _puzzleManager.TotalCol; i++)
			{
				for (int j = 0; j < _puzzleManager.TotalRow; j++)
				{
					if (_puzzleManager.PiecesMatrix[i, j] != null)
					{
						_puzzleManager.PiecesMatrix[i, j].IsColored = !on;
					}
				}
			}
			break;
		}
	}
}
