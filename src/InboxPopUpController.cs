using UnityEngine;
using System;

/// <summary>
/// Friend request inbox popup; accepts or declines one request or all of them.
/// </summary>
public class InboxPopUpController : PopupController
{
    public class Model : PopupDataModel
    {
        public Action dismissCB;
        public Action acceptCB;
    }

    [SerializeField]
    private GameObject _inboxListGameObject;

    [SerializeField]
    private ScrollableList _inboxScrollableList;
    
    [SerializeField]
    private UIButton _acceptAllButton;

    [SerializeField]
    private tk2dTextMesh _noInboxText;

    private bool _isDestroyed;
    private Model _localModel;

    protected override System.Collections.IEnumerator Start()
    {
        // base.Start is an iterator here; calling it without StartCoroutine does not run its body.
        base.Start();
        _localModel = model as Model;
        Configure();
        yield return 1;
    }

    public override void OnBackButton()
    {
        OnDismissButton();
    }

    void Configure()
    {
        _inboxScrollableList.SetconfigureInstance(ConfigureInboxInstance);
        _inboxScrollableList.ReloadData (UserProfileManager.instance.UserFriendRequest.Count);

        if(UserProfileManager.instance.UserFriendRequest.Count == 0)
        {
            _noInboxText.gameObject.SetChildrenActiveRecursively(true);
            // Accept-all is disabled rather than hidden when there are no requests.
            _acceptAllButton.Enabled(false);
        }
        else
        {
            _noInboxText.gameObject.SetChildrenActiveRecursively(false);
            _acceptAllButton.Enabled(true);
        }
    }

    void ConfigureInboxInstance(Transform row, int i)
    {
        var friendDm = UserProfileManager.instance.UserFriendRequest[i];

        var item = row.GetComponent<InboxItemBehaviour>();
        item.Id = friendDm.id;
        item.FriendName = friendDm.nickname;
        item.ConfigureAccept(friendDm.id, _inboxScrollableList.camera, AcceptButtonCallback);
        item.ConfigureCancel(friendDm.id, _inboxScrollableList.camera, DeclineButtonCallback);
        item.Init(AppConfig.Server + "/user/" + friendDm.id + "/thumb");
    }

    private void OnAcceptAll()
    {
        SessionManager.instance.AcceptAllFriendRequests(delegate(ServerUtilities.BaseResponse resp)
            {
                if (resp.error != null)
                {
                    return;
                }

                // After accept-all succeeds the list is cleared to zero rows; the request list
                // itself is not changed here.
                _inboxScrollableList.ReloadData(0);
                
                _noInboxText.gameObject.SetChildrenActiveRecursively(true);
                _acceptAllButton.Enabled(false);
            });
    }
    
    private void OnDismissButton()
    {
        if (_localModel.dismissCB != null)
        {
            _localModel.dismissCB();
        }

        OnCloseButton();
    }
    
    private void AcceptButtonCallback(tk2dButton source)
    {
        // Colliders stay off until the server answers, which blocks repeat presses.
        _inboxScrollableList.EnableColliders(false);

        SessionManager.instance.AcceptFriendRequest(source.Id, delegate(ServerUtilities.BaseResponse resp)
   		{
   			if(resp.error != null)
   			{
                _inboxScrollableList.EnableColliders(true);
                return;
            }
            // The request is removed locally only after the server confirms it.
            UserProfileManager.instance.RemoveFriendRequest(source.Id);
            _inboxScrollableList.ReloadData(UserProfileManager.instance.UserFriendRequest.Count);
            _inboxScrollableList.EnableColliders(true);

            if(UserProfileManager.instance.UserFriendRequest.Count == 0)
            {
                _noInboxText.gameObject.SetChildrenActiveRecursively(true);
                _acceptAllButton.Enabled(false);
            }
   		});
	}
    
    private void DeclineButtonCallback(tk2dButton source)
    {
        _inboxScrollableList.EnableColliders(false);

        SessionManager.instance.DeclineFriendRequest(source.Id, delegate(ServerUtilities.BaseResponse resp)
   		{
            if(resp.error != null)
   			{
                _inboxScrollableList.EnableColliders(true);
                return;
            }
            
   			UserProfileManager.instance.RemoveFriendRequest(source.Id);
            _inboxScrollableList.ReloadData(UserProfileManager.instance.UserFriendRequest.Count);
            _inboxScrollableList.EnableColliders(true);

            if(UserProfileManager.instance.UserFriendRequest.Count == 0)
            {
                _noInboxText.gameObject.SetChildrenActiveRecursively(true);
                _acceptAllButton.Enabled(false);
            }
   		});
   	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (!_isDestroyed)
        {
            _isDestroyed = true;

            Destroy(_inboxListGameObject);
        }
    }
}
