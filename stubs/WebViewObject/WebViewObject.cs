// Stand-in for unity-webview's WebViewObject: no page is shown, so each call does nothing.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public void Init(Action<string> cb = null, Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false, Action<string> started = null) { }
    public void SetMargins(int left, int top, int right, int bottom) { }
    public void SetVisibility(bool v) { }
    public void LoadURL(string url) { }
}
