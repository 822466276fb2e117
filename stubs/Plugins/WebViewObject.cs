// Stands in for WebViewObject of the unity-webview plug-in: a web view that shows nothing here.
using System;
using UnityEngine;

/// <summary>
/// Keeps the callbacks and the state it is given; no page is loaded and no script runs, so
/// the callbacks are never called.
/// </summary>
public class WebViewObject : MonoBehaviour
{
	private Action<string> _onJS;
	private Action<string> _onError;
	private Action<string> _onLoaded;
	private bool _visibility;

	public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
	{
		_onJS = cb;
		_onError = err;
		_onLoaded = ld;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void SetVisibility(bool v)
	{
		_visibility = v;
	}

	public void LoadURL(string url)
	{
	}

	public void EvaluateJS(string js)
	{
	}
}
