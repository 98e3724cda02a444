/*
 * List row for a friend request, showing the sender's photo and a shortened name, with accept and
 * decline buttons whose handlers are wired by the owning popup.
 */
using UnityEngine;

public class InboxItemBehaviour : tk2dButton
{
	private const int MAX_LENGHT_OF_NAME = 19;

    [SerializeField]
    private Thumbnail _friendPhoto;

    [SerializeField]
    private tk2dTextMesh _playerNameText;

    [SerializeField]
    private UIButton _acceptButton;

    [SerializeField]
    private UIButton _declineButton;

    private string _friendId;
    private string _friendName;

    bool acceptCallbackSetted = false;
    bool cancelCallbackSetted = false;

    public string FriendId
    {
        set
        {
            _friendId = value;
        }
    }

    public string FriendName
    {
        set
        {
            _friendName = value;
        }
    }

    public UIButton AcceptButton
    {
        get
        {
            return _acceptButton;
        }
    }

    public UIButton DeclineButton
    {
        get
        {
            return _declineButton;
        }
    }

    public void ConfigureAccept(string id, Camera viewCamera, tk2dButton.ButtonHandlerDelegate cb)
    {
        _acceptButton.Id = id;
        // The button Id is refreshed on every call, but the camera and handler are attached only
        // the first time. A reused row therefore keeps one subscription, and the handler reads the
        // current Id from the pressed button.
        if (!acceptCallbackSetted)
        {
            _acceptButton.viewCamera = viewCamera;
            _acceptButton.ButtonPressedEvent += cb;
        }
        acceptCallbackSetted = true;
    }

    public void ConfigureCancel(string id, Camera viewCamera,tk2dButton.ButtonHandlerDelegate cb)
    {
        _declineButton.Id = id;
        if (!cancelCallbackSetted)
        {
            _declineButton.viewCamera = viewCamera;
            _declineButton.ButtonPressedEvent += cb;
        }
        cancelCallbackSetted = true;
    }

    public void Init(string thumbnailUrl = "")
    {
        StopAllCoroutines();

        _friendPhoto.Reset();

        // An empty URL skips the photo load.
        if (thumbnailUrl != string.Empty && _friendPhoto != null)
        {
            StartCoroutine(_friendPhoto.ChangeImageCoroutine(thumbnailUrl));
        }
  
		// Names longer than 19 characters are cut: a 25-character name becomes its first 19
		// characters plus "...", 22 in all. FriendName must be set beforehand.
		if(_friendName.Length > MAX_LENGHT_OF_NAME)
		{
			_friendName = _friendName.Substring(0, MAX_LENGHT_OF_NAME) + "...";
		}

        _playerNameText.text = _friendName;
        _playerNameText.Commit();
    }
}
