using UnityEngine;

/// <summary>
/// The head-to-head part of the match results: the wins of each player against the other.
/// </summary>
public class H2HResultBehaviour : MonoBehaviour
{
	[SerializeField]
	private UIScore _playerWins;

	[SerializeField]
	private UIScore _enemyWins;

	public void Init(MatchRoundResult result)
	{
		_playerWins.SetScore(result.h2hPlayerWins);
		_enemyWins.SetScore(result.h2hEnemyWins);
	}
}
