using UnityEngine;

/// <summary>
/// The normal-match part of the results: the match points won, and a check button to send the
/// opponent a friend request, shown only when the opponent is not a friend yet.
/// </summary>
public class NormalResultBehaviour : MonoBehaviour
{
	[SerializeField]
	private UIScore _matchPoints;

	[SerializeField]
	private GameObject _addFriend;

	[SerializeField]
	private UIToggleButton _addFriendButton;

	private bool _isAddFriendTrue;

	public bool IsAddFriendTrue
	{
		get { return _isAddFriendTrue; }
	}

	public void Init(MatchRoundResult result)
	{
		_matchPoints.SetScore(result.playerMatchPoints);
		_addFriend.SetActive(!result.isFriend);
		_isAddFriendTrue = !result.isFriend && UserProfileManager.instance.GetCacheAddFriendOption();
		_addFriendButton.SelectButton(_isAddFriendTrue);
	}

	/// <summary>
	/// Message of the add-friend button.
	/// </summary>
	private void OnAddFriendButton()
	{
		_isAddFriendTrue = !_isAddFriendTrue;
		_addFriendButton.SelectButton(_isAddFriendTrue);
	}
}
