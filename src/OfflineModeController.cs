/*
 * Keeps one offline popup, created from its prefab on first request and kept across scene loads.
 * Show stores the callback and activates the popup. Close hides it, removes it from the UI popup
 * stack and runs the stored callback.
 */
using System;
using UnityEngine;

/// <summary>
/// The popup that tells the user the game is offline.
/// </summary>
public class OfflineModeController : MonoBehaviour
{
    const string RESOURCE_PREFAB = "UI/OfflineMode";

    static OfflineModeController m_instance;

    Action m_callback;

    public static OfflineModeController GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = Instantiate(ResourcesMgr.instance.LoadFromResources<OfflineModeController>(RESOURCE_PREFAB));
            DontDestroyOnLoad(m_instance);
        }
        return m_instance;
    }

    /// <summary>The callback runs when the popup is closed.</summary>
    public void Show(Action callback)
    {
        m_callback = callback;

        // A second Show while the popup is visible only replaces the callback, so each showing
        // adds one popup-stack entry.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            UIMgr.GetInstance().CurrentPopup = UIPopupName.OfflineMode;
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        UIMgr.GetInstance().ClosePopup();

        if (m_callback != null)
        {
            m_callback();
        }
    }
}
