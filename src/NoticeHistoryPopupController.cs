/*
 * Shows a paged, scrollable history of notices fetched from the session in pages of ten. Configure
 * wires the list's row, loading-row and pagination callbacks and reloads it empty. Each page
 * response appends notices and reloads the list with the new total. Pressing a row closes this
 * popup and opens a popup for the matching notice.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NoticeHistoryPopupController : PopupController 
{
	[SerializeField]
	private GameObject _listGameObject;
	[SerializeField]
	private Camera _listCamera;
	[SerializeField]
	private PageableScrollableList _noticePageableList;
	[SerializeField]
	private GameObject _noNoticeText;

	private List<NoticeManager.NoticeDataModel> _noticeList;

	private bool _isDestroyed;

	protected override void Awake()
	{
		_noNoticeText.SetActive(false);

		base.Awake();

	}
	
	protected override IEnumerator Start()
	{
		Configure();
		
		yield return StartCoroutine(base.Start());
	}
	
	private void Configure()
	{	
		if (_noticePageableList == null)
			return;
		
		_noNoticeText.SetActive(false);

		_noticeList = new List<NoticeManager.NoticeDataModel>();

		_noticePageableList.SetconfigureInstance(ConfigureNoticeInstance);
		_noticePageableList.SetPaginationCallback(CallbackPaginationList);
		_noticePageableList.SetconfigureLoadingInstance(ConfigureLoadingFacebookSearchInstance);
		
		// Starts with zero rows; rows appear only after a page response reloads the list.
		_noticePageableList.ReloadData(_noticeList.Count);
	}
	
	private void ConfigureNoticeInstance(Transform row, int i)
	{
		NoticeBehaviour noticeBehaviour = row.GetComponent<NoticeBehaviour>();
		noticeBehaviour.Notice = _noticeList[i];
		noticeBehaviour.ConfigureShowNotice(_noticeList[i].id, _listCamera, ButtonNoticeCallback);
		noticeBehaviour.Init();
	}

	private void ConfigureLoadingFacebookSearchInstance(Transform row, int i)
	{
		NoticeBehaviour noticeBehaviour = row.GetComponent<NoticeBehaviour>();
		noticeBehaviour.SetLoading();
	}

	private void CallbackPaginationList(int page)
	{
		// IsWaiting is set before the request and cleared first thing in the response, even on
		// error or after destruction.
		_noticePageableList.IsWaiting = true;

		SessionManager.instance.GetNotices(10, page, (resp) => 
		{
			_noticePageableList.IsWaiting = false;
			
			// _isDestroyed keeps a response that arrives after OnDestroy from touching the list.
			if (resp.error != null || _isDestroyed)
				return;

			_noticeList.AddRange(resp.notices);
			
			_noticePageableList.IsLastPage = resp.isLastPage;
			_noticePageableList.ReloadData(_noticeList.Count);
			
			// The empty-history text appears only when the last page has arrived and no notice was
			// received at all.
			if (_noticePageableList.IsLastPage && _noticeList.Count == 0)
				_noNoticeText.SetActive(true);
		});
	}

	private void ButtonNoticeCallback(tk2dButton source)
	{
		foreach (NoticeManager.NoticeDataModel notice in _noticeList) 
		{
			Log.Warning("Notice title: " + notice.title);
			// Matches by the id given to the row's button in ConfigureNoticeInstance; the loop
			// keeps going after a match.
			if(notice.id == source.Id)
			{
				OnDismissButton();
				PopupManager.ShowPopup(PopupDataModel.Notice(RunAction, model.rightAction, notice), SceneTransitionManager.Scene.NoticePopUpScene, true, true);
			}
		}
	}

	private void RunAction(NoticeManager.Actions action)
	{
		NoticeManager.instance.RunAction(action);
	}

	public override void OnBackButton()
	{
		OnDismissButton();
	}
	
	private void OnDismissButton()
	{
		if (model.rightAction != null)
			model.rightAction();
		
		OnCloseButton();
	}

	public override void OnCloseButton()
	{
		if (_listGameObject != null)
			Destroy(_listGameObject);

		base.OnCloseButton();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
			
		if (!_isDestroyed)			
			_isDestroyed = true;
	}
}
