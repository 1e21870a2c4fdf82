using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The deep link the app was opened with, or was handed later, until it is consumed.
/// </summary>
public class DeepLinkMgr
{
    public class Deeplink
    {
        /// <summary>The link's host part, e.g. paywall for app://paywall?product=p1; null for none.</summary>
        public string Action;

        Dictionary<string, string> m_params;

        public Deeplink(string url)
        {
            if (!string.IsNullOrEmpty(url) && url.Contains("://"))
            {
                Action = url.Substring(url.IndexOf("://") + 3).Split('?', '/')[0];
            }
            m_params = URLHelper.QueryFromURLToDict(url ?? "");
        }

        /// <summary>The query's value, or null.</summary>
        public string GetParam(string name)
        {
            string value;
            return m_params.TryGetValue(name, out value) ? value : null;
        }
    }

    static DeepLinkMgr m_instance;

    public event Action OnDeeplinkReceived;

    public Deeplink CurrentDeeplink;

    public static DeepLinkMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new DeepLinkMgr();
            m_instance.CurrentDeeplink = new Deeplink(Application.absoluteURL);
            Application.deepLinkActivated += m_instance.OnDeepLinkActivated;
        }
        return m_instance;
    }

    void OnDeepLinkActivated(string url)
    {
        CurrentDeeplink = new Deeplink(url);
        OnDeeplinkReceived?.Invoke();
    }

    public void OpenDeeplink()
    {
        DebugSystem.Log("Deep link opened: " + CurrentDeeplink.Action);
    }

    public void ConsumeDeeplink()
    {
        CurrentDeeplink = new Deeplink(null);
    }
}
