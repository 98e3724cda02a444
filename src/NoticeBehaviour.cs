/*
 * Shows one row of a notice list, either as a loading state or as a notice's title and image, and
 * routes its button press to a handler that receives the notice id. Notice must be set before Init
 * is called.
 */
using UnityEngine;

public class NoticeBehaviour : MonoBehaviour 
{
	[SerializeField]
	private tk2dTextMesh _noticeTitle;
	[SerializeField]
	private tk2dTextMesh _noticeDate;
	[SerializeField]
	private UIButton _showNoticeButton;
	[SerializeField]
	private NoticeImage _noticeImage;
	[SerializeField]
	private GameObject _loadingObject;
	[SerializeField]
	private GameObject _itemObject;

	private NoticeManager.NoticeDataModel _notice;

	private bool showNoticeCallbackSetted;

	public NoticeManager.NoticeDataModel Notice
	{
		set
		{
			_notice = value;
		}
	}

	public UIButton ShowNoticeButton
	{
		get { return _showNoticeButton;}
	}

	// Use this for initialization
	void Start () 
	{	
		
	}

	public void ConfigureShowNotice(string id, Camera viewCamera, tk2dButton.ButtonHandlerDelegate cb)
	{
		_showNoticeButton.Id = id;
		// Later calls change only the id; the camera and handler are attached once, so calling
		// again on the same row never adds the handler twice.
		if(!showNoticeCallbackSetted) 
		{
			_showNoticeButton.viewCamera = viewCamera;
			_showNoticeButton.ButtonPressedEvent += cb;
		}

		showNoticeCallbackSetted = true;
	}

	public void SetLoading()
	{
		StopAllCoroutines();
		_loadingObject.SetChildrenActiveRecursively(true);
		_itemObject.SetChildrenActiveRecursively(false);
	}

	public void Init()
	{
		// Stops any image load still running from a previous notice before starting the one for
		// this notice.
		StopAllCoroutines();
		_loadingObject.SetChildrenActiveRecursively(false);
		_itemObject.SetChildrenActiveRecursively(true);

		_noticeTitle.text = _notice.title;
		_noticeTitle.Commit();

		_noticeDate.text = string.Empty;
		_noticeDate.Commit();
		
		StartCoroutine(_noticeImage.ChangeImageCoroutine(_notice.body));
	}
}
