/*
 * A friend row in a search list that shows a photo, a possibly shortened name, an online-status
 * icon and an add-friend button. Callers set FriendId, FriendName and Status, then call Init to
 * render them; SetLoading switches the row to its placeholder. Pressing the add button disables
 * it, relabels it "sent" and sends a friend request through SessionManager for the stored id.
 */
using UnityEngine;

public class ItemSearchBehaviour : tk2dButton {

	[SerializeField] private Thumbnail _friendPhoto;
	[SerializeField] private GameObject _friendStatusBusy;
	[SerializeField] private GameObject _friendStatusOffline;
	[SerializeField] private GameObject _friendStatusOnline;
	[SerializeField] private tk2dTextMesh _playerNameText;
	[SerializeField] private tk2dTextMesh _inviteText;
	[SerializeField] private UIButton _addButton;
	[SerializeField] private GameObject _loadingObject;
	[SerializeField] private GameObject _itemObject;
	[SerializeField] private tk2dTextMesh _descriptionText;
	private string _friendId;
	private string _friendName;
	private ServerUtilities.FriendStatus _status;

	public string FriendId {
		set { _friendId = value; }
	}

	public string FriendName {
		set {
			// Names longer than 19 characters are cut to 16 and given two dots, e.g. a
			// 25-character name is shown as 18 characters.
			if (value.Length > MAX_NAME_LENGTH)
			{
				value = value.Substring(0, MAX_NAME_LENGTH-3) + "..";
			}
			_friendName = value;
		}
	}

	public ServerUtilities.FriendStatus Status {
		set { _status = value; }
	}

	public UIButton AddButton {
		get { return _addButton; }
	}
	
	private const int MAX_NAME_LENGTH = 19;

	public override void Awake()
	{
		base.Awake();
		// The handler reads _friendId at press time, so it uses whatever id was assigned last.
		_addButton.ButtonPressedEvent += buttonAddCallback;
	}
	
	public void SetLoading() {
		this.StopAllCoroutines ();

		_loadingObject.SetChildrenActiveRecursively (true);
		_itemObject.SetChildrenActiveRecursively (false);
		_descriptionText.gameObject.SetChildrenActiveRecursively (false);
	}

	public void Init(bool pending, string thumbnailUrl = "") {
		this.StopAllCoroutines ();

		_loadingObject.SetChildrenActiveRecursively (false);
		_itemObject.SetChildrenActiveRecursively (true);

		// All three status icons are cleared first so that at most one shows; a status other than
		// the three handled below leaves all of them hidden.
		_friendStatusBusy.SetChildrenActiveRecursively (false);
		_friendStatusOffline.SetChildrenActiveRecursively (false);
		_friendStatusOnline.SetChildrenActiveRecursively (false);
	
		_friendPhoto.Reset ();
		if (thumbnailUrl != string.Empty && _friendPhoto != null) {
			StartCoroutine(_friendPhoto.ChangeImageCoroutine(thumbnailUrl));
		}
		
		_playerNameText.text = _friendName;
		_playerNameText.Commit ();

		if (_status == ServerUtilities.FriendStatus.PLAYING) {
			_friendStatusBusy.SetChildrenActiveRecursively (true);
		} else if (_status == ServerUtilities.FriendStatus.OFFLINE) {
			_friendStatusOffline.SetChildrenActiveRecursively (true);
		} else if (_status == ServerUtilities.FriendStatus.ONLINE) {
			_friendStatusOnline.SetChildrenActiveRecursively (true);
		}

		// pending marks a request that was already sent, so the button starts disabled and reads
		// "sent", the same state buttonAddCallback sets after a press.
		if (pending) {
			AddButton.Enabled(false);
			AddButton.ChangeTextButton("sent");
		} else {
			AddButton.Enabled(true);
			AddButton.ChangeTextButton("add");
		}
	}

	private void buttonAddCallback(tk2dButton source) {
		source.Enabled (false);
		UIButton button = source.GetComponent<UIButton>();
		button.ChangeTextButton ("sent");
		// The response handler is empty, so the button stays in its sent state whatever the server
		// answers.
		SessionManager.instance.AddFriendRequest (_friendId, (ServerUtilities.BaseResponse resp) => {});
	}

}
