using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player's panel in a match: name, picture, one mark per round won, and the tally.
/// </summary>
public class UIPlayerBattleStats : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh _playerName;

	[SerializeField]
	private Thumbnail _playerImage;

	[SerializeField]
	private List<GameObject> _winMarks;

	[SerializeField]
	private GameObject _tally;

	public void SetPlayerName(string playerName)
	{
		_playerName.text = playerName;
		_playerName.Commit();
	}

	public void SetWins(int wins)
	{
		for (int i = 0; i < _winMarks.Count; i++)
		{
			_winMarks[i].SetActive(i < wins);
		}
	}

	public void SetPlayerImage(string url)
	{
		_playerImage.Reset();
		// Bots and tutorial opponents have no picture; the loading sprite stays.
		if (!string.IsNullOrEmpty(url))
		{
			StartCoroutine(_playerImage.ChangeImageCoroutine(url));
		}
	}

	public void ShowTally(bool show)
	{
		_tally.SetActive(show);
	}
}
