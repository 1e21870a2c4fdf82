// Stand-in for the UniWebView plug-in: a web view component. Nothing is rendered: the page is the
// carrier's, so the host navigates it by calling Load and closes it with Close, as the user would.
// A uniwebview:// URL becomes a message to the app instead of a page.
using UnityEngine;

public struct UniWebViewEdgeInsets
{
    public UniWebViewEdgeInsets(int top, int left, int bottom, int right) { }
}

public class UniWebViewMessage
{
    public string path;

    public UniWebViewMessage(string url)
    {
        path = url.Substring("uniwebview://".Length).Split('?')[0].TrimEnd('/');
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event ReceivedMessageDelegate OnReceivedMessage;

    public UniWebViewEdgeInsets insets;
    public string currentUrl { get; private set; }
    string m_loading;

    public void Load(string url)
    {
        if (url.StartsWith("uniwebview://")) OnReceivedMessage?.Invoke(this, new UniWebViewMessage(url));
        else m_loading = url;
    }

    /// <summary>Nothing is drawn here.</summary>
    public void Show() { }

    /// <summary>The user closes the view: it goes when the app agrees.</summary>
    public void Close()
    {
        if (OnWebViewShouldClose == null || OnWebViewShouldClose(this)) Destroy(this);
    }

    void Update()
    {
        if (m_loading == null) return;
        currentUrl = m_loading;
        m_loading = null;
        Debug.Log("UniWebView loaded " + currentUrl);
        OnLoadComplete?.Invoke(this, true, null);
    }
}
