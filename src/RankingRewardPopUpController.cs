/*
 * Popup listing ranking rewards: an optional gift amount plus, for each friend in the model's
 * dictionary, a score, nickname and thumbnail downloaded from the server. Start casts the popup
 * model and fills the views once; dismissing runs the model's callback before closing.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using static ServerUtilities;

public class RankingRewardPopUpController : PopupController
{	
	/// <summary>
	/// Data passed into the popup; a null giftId leaves the food container untouched.
	/// </summary>
	public class Model : PopupDataModel 
	{
        public string giftId;
		public System.Action dismissCallback;
        public Dictionary<string, FriendBasicInfoDM> rankreward;
	}
	
	[SerializeField]
    private RankFriendImage[] _friendsImage;
    [SerializeField]
    private tk2dTextMesh _foodScore;
    [SerializeField]
    private GameObject _foodContainer;
    [SerializeField]
    private tk2dTextMesh [] _scores;
    [SerializeField]
    private tk2dTextMesh [] _names;
    [SerializeField]
    private GameObject[] _PlayerDecoration;
	
	private bool _isDestroyed = false;
	
    private Model _localModel;
    private Dictionary<string, string> _textStrings;
    
    protected override IEnumerator Start()
    {
        base.Start();
        
		_localModel = model as Model;
        
		_textStrings = new Dictionary<string, string>();
        
		Configure();
        
		yield return 1;
    }

    public override void OnBackButton()
    {
  		OnDismissButton();
    }
    
    private void Configure()
	{
        if (_localModel.giftId != null)
        {
            _foodContainer.SetActive(true);
           _foodScore.text = Utilities.ParseToNumericFormat(CacheManager.giftDm[_localModel.giftId].value, Utilities.NumFormat.Coma);
            _foodScore.Commit();
        }
        
        
        int i =0;
        Model parameters = _localModel;
        // i indexes the four parallel view arrays in dictionary enumeration order, so each array
        // needs at least as many slots as rankreward has entries.
        foreach(FriendBasicInfoDM friendInfo in parameters.rankreward.Values)
        {
            _PlayerDecoration[i].SetActive(true);
            _scores[i].text = Utilities.ParseToNumericFormat(friendInfo.score,Utilities.NumFormat.Coma);
            _scores[i].Commit();
            _names[i].text = friendInfo.nickname;
            _names[i].Commit();
            string url = AppConfig.Server + "/user/" +friendInfo.friendId + "/thumb";
            StartCoroutine(_friendsImage[i].ChangeImageCoroutine( url));
            i++;
        }
	}
    
    private void OnDismissButton()
    {
        // The callback runs before the close, and only when one was supplied.
        if (_localModel.dismissCallback != null)
        {
            _localModel.dismissCallback();
        }
        
        OnCloseButton();
    }
    
	public override void OnCloseButton()
	{
		base.OnCloseButton();
	}
	
	protected override void OnDestroy()
    {
        base.OnDestroy();
        if (!_isDestroyed)
        {
			_isDestroyed = true;
        }
    }
}
