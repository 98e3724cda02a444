using UnityEngine;

/// <summary>
/// A row of a boss level's friend ranking: rank, name and score. The setters go before Init.
/// </summary>
public class RankItemBehaviour : UIButton
{
	[SerializeField]
	private tk2dTextMesh _rankTextMesh;

	[SerializeField]
	private tk2dTextMesh _nameTextMesh;

	[SerializeField]
	private tk2dTextMesh _scoreTextMesh;

	public string Name { get; set; }

	public string ID { get; set; }

	public int Score { get; set; }

	public int Rank { get; set; }

	public void Init()
	{
		_rankTextMesh.text = Rank.ToString();
		_rankTextMesh.Commit();
		_nameTextMesh.text = Name;
		_nameTextMesh.Commit();
		_scoreTextMesh.text = Score.ToString();
		_scoreTextMesh.Commit();
	}
}
