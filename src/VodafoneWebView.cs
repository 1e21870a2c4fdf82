/*
 * Shows a purchase page in a web view and turns page loads into a result. Show blocks input, opens
 * the page and reads the success and fail URLs from config. OnLoadComplete then compares each
 * loaded URL against them and calls the stored callback with the outcome. Closing the view reports
 * failure, and a GoBack message closes it without calling back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsadex.Lingokids.Analytics;

public class VodafoneWebView : Webview 
{
    const string METHOD_GOBACK = "GoBack";

    public delegate void OnSubscriptionEnded(bool success, string status_response);
    OnSubscriptionEnded _callback;

    static VodafoneWebView instance;
    String callbackURL;
    String successURL;
    String failURL;

    void Awake()
    {
        // Only the latest instance is kept; the previous one loses its web view and its whole
        // GameObject.
        if (instance != null)
        {
            instance.DestroyWebview();
            Destroy(instance.gameObject);
        }
        instance = this;

    }

    public static VodafoneWebView GetInstance()
    {
        return instance;
    }


    public void Show(string url, OnSubscriptionEnded callback)
    {
        AppController.SetInputBlocked(true);
        this._callback = callback;
        CreateWebview(url, true, true, false);
        m_webView.insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
        callbackURL = ConfigJSONReader.getFeature("vodafone").ToString("urlCallback");
        successURL = ConfigJSONReader.getFeature("vodafone").ToString("urlCallbackSuccess");
        failURL = ConfigJSONReader.getFeature("vodafone").ToString("urlCallbackFail");

        SubscribeEvents();
    }

    void SubscribeEvents()
    {
        m_webView.OnLoadComplete += OnLoadComplete;
        m_webView.OnWebViewShouldClose += OnWebViewShouldClose;
    }

    void UnSubscribeEvents()
    {
        m_webView.OnLoadComplete -= OnLoadComplete;
    }

    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            // The query is stripped, then the URL is compared case-insensitively by suffix: a fail
            // URL of "cancel" matches a load of ".../Cancel?status=7" and reports status "7". An
            // empty configured URL never matches.
            string url = URLHelper.RemoveQueryFromURL(webView.currentUrl);
            Dictionary<string, string> dict = URLHelper.QueryFromURLToDict(webView.currentUrl);
            if (!string.IsNullOrEmpty(successURL) && url.ToLower().EndsWith(successURL.ToLower()))
            {
                SubscriptionEnded(true, string.Empty);
                DestroyWebview();
                UnSubscribeEvents();
            }
            else if (!string.IsNullOrEmpty(failURL) && url.ToLower().EndsWith(failURL.ToLower()))
            {
                string status = null;
                // A fail page without a status parameter reports an empty status.
                if (!dict.TryGetValue("status", out status))
                {
                    status = string.Empty;
                }
                SubscriptionEnded(false, status);
                DestroyWebview();
                UnSubscribeEvents();
            }
        }
    }

    bool OnWebViewShouldClose(UniWebView webView)
    {
        AppController.SetInputBlocked(false);
        _callback(false, "Close the webview");
        UnSubscribeEvents();
        // Returning true lets the web view close; the callback receives false with a fixed
        // message.
        return true;
    }

    void SubscriptionEnded(bool result, string status_response)
    {
        DebugSystem.Log("subscription vodafone ended");

        _callback(result, status_response);
    }

    protected override void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        if (message.path == METHOD_GOBACK)
        {
            GoBack();
        }
    }

    /// <summary>
    /// Closes the page and releases input without calling the callback, so the caller gets no
    /// result.
    /// </summary>
    void GoBack()
    {
        AppController.SetInputBlocked(false);
        DestroyWebview();
        UnSubscribeEvents();
    }

}
