using UnityEngine;

/// <summary>
/// Base of the game's web views: shows a page and hands its messages to OnReceivedMessage.
/// </summary>
public class Webview : MonoBehaviour
{
    protected UniWebView m_webView;

    public void CreateWebview(string url, bool show, bool fullScreen, bool transparent)
    {
        m_webView = gameObject.AddComponent<UniWebView>();
        m_webView.OnReceivedMessage += OnReceivedMessage;
        m_webView.Load(url);

        if (show)
        {
            m_webView.Show();
        }
    }

    public void DestroyWebview()
    {
        Destroy(m_webView);
    }

    protected virtual void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
    }
}
