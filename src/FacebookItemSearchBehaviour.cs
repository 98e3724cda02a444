/*
 * A friend row in a search list that switches between a loading placeholder and its content, and
 * fills in a photo, a name and an invite-selection state. Set FriendName before calling Init,
 * because Init copies the stored name into the text mesh.
 */
using UnityEngine;

public class FacebookItemSearchBehaviour : tk2dButton {
	
	[SerializeField] private Thumbnail _friendPhoto;
	[SerializeField] private tk2dTextMesh _playerNameText;
	[SerializeField] private UIToggleButton _inviteSelectButton;
	[SerializeField] private GameObject _loadingObject;
	[SerializeField] private GameObject _itemObject;
	private string _friendId;
	private string _friendName;
	
	public string FriendId {
		set { _friendId = value; }
	}

	public string FriendName {
		set {
			_friendName = value;
		}
	}

	public UIToggleButton InviteSelectButton {
		get { return _inviteSelectButton; }
	}

	private const int MAX_LENGHT_OF_NAME = 19;
	
	public void SetLoading() {
		this.StopAllCoroutines ();

		_loadingObject.SetChildrenActiveRecursively (true);
		_itemObject.SetChildrenActiveRecursively (false);
	}

	/// <summary>
	/// StopAllCoroutines cancels any photo download still running from an earlier Init, so a reused
	/// row shows no stale image; an empty thumbnailUrl leaves the photo in its reset state.
	/// </summary>
	public void Init(string thumbnailUrl = "", bool selected = false) {
		this.StopAllCoroutines ();

		_loadingObject.SetChildrenActiveRecursively (false);
		_itemObject.SetChildrenActiveRecursively (true);

		_friendPhoto.Reset ();
		if (thumbnailUrl != string.Empty && _friendPhoto != null) {
			StartCoroutine(_friendPhoto.ChangeImageCoroutine(thumbnailUrl));
		}

		_playerNameText.text = _friendName;
		_playerNameText.Commit ();

		_inviteSelectButton.SelectButton (selected);
	}

}
