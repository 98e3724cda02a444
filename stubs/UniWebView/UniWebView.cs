// Stand-in for UniWebView: a web view that shows nothing and loads nothing (there is no device browser); it holds the
// settings the game gives it.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public string url;
	public bool backButtonEnable = true;
	public bool bouncesEnable = true;
	public bool zoomEnable = true;

	public void ShowToolBar(bool animate)
	{
	}

	public void Load()
	{
	}
}
