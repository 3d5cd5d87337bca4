// Stand-in for unity-webview's WebViewObject: keeps the page, visibility and margins; nothing is shown.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public string url { get; private set; }
    public bool visible { get; private set; }
    public int marginLeft { get; private set; }
    public int marginTop { get; private set; }
    public int marginRight { get; private set; }
    public int marginBottom { get; private set; }

    public void Init(Action<string> cb = null, Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false, Action<string> started = null) { }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        marginLeft = left; marginTop = top; marginRight = right; marginBottom = bottom;
    }

    public void SetVisibility(bool v) { visible = v; }

    public void LoadURL(string url) { this.url = url; }
}
