/*
 * Popup that shows a web page in a UniWebView. The URL comes from the popup model. The background
 * and spinner fade in before the page loads. When the web view asks to close, the popup fades the
 * background out and runs the base close.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class WebViewPopUpController : PopupController
{
    public class Model : PopupDataModel
    {
        public string url;
        public System.Action dismissCB;
        public TransitionFrom transitionFrom;

    }

    public enum TransitionFrom
    {
        NONE,
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
    }
    
    [SerializeField]
    private GameObject _backButton;
    
    [SerializeField]
    private tk2dSprite _background;

    [SerializeField]
    private tk2dSprite _spinner;

    [SerializeField]
    private UniWebView _webview;

    Model _localModel;

    /// <summary>
    /// Init must run first, because it sets the URL that DisplayWebView loads.
    /// </summary>
    protected override IEnumerator Start()
    {
        Init();
        yield return StartCoroutine(DisplayWebView());
    }

    /// <summary>
    /// The device back button does nothing here; the popup closes through the web view's close
    /// request.
    /// </summary>
    public override void OnBackButton()
    {}

    private void Init()
    {
        _background.Alpha = 0;
        _localModel = model as Model;
        _webview.OnWebViewShouldClose += OnWebViewShouldClose;
        _webview.url = _localModel.url;
        _webview.backButtonEnable = true;
        _webview.bouncesEnable = false;
        _webview.zoomEnable = false;
        _webview.ShowToolBar(false);
    }

    /// <summary>
    /// Returning true lets the web view close. The fade-out coroutine starts before OnCloseButton
    /// is called.
    /// </summary>
    private bool OnWebViewShouldClose(UniWebView webView)
    {
        StartCoroutine(CloseCoroutine());
        OnCloseButton();
        return true;
    }
    
    private IEnumerator DisplayWebView()
    {
        yield return StartCoroutine(FadeBackground(1));
        _webview.Load();
    }

    /// <summary>
    /// Both tweens start at time 0, because Append on an empty sequence also starts at 0, so
    /// background and spinner reach the target alpha together after 0.2 seconds.
    /// </summary>
    private IEnumerator FadeBackground(float alpha)
    {
        Sequence seq = new Sequence();
        seq.Append(HOTween.To(_background, 0.2f, new TweenParms().Prop("Alpha", alpha).Ease(EaseType.EaseInOutSine)));
        seq.Insert(0.0f, HOTween.To(_spinner, 0.2f, new TweenParms().Prop("Alpha", alpha).Ease(EaseType.EaseInOutSine)));
        seq.Play();
        yield return StartCoroutine(seq.WaitForCompletion());
    }

    /// <summary>
    /// The spinner is hidden first, so only the background fades out before the base close runs.
    /// </summary>
    protected override IEnumerator CloseCoroutine()
    {
        _spinner.gameObject.SetActive(false);
        yield return StartCoroutine(FadeBackground(0));
        yield return StartCoroutine(base.CloseCoroutine());
    }
}
