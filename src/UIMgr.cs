using System;
using System.Collections.Generic;
using System.Linq;

public enum UIPopupName
{
    None,
    Premium,
    NewContent,
    WaitScreen,
    OfflineMode,
    ParentalControl,
    OfflinePopup,
    RateUsReward,
    Referral,
    Teaser
}

/// <summary>
/// Keeps the screen controllers and the stack of open popups.
/// </summary>
public class UIMgr
{
    static UIMgr m_instance;

    public event Action<UIPopupName> OnPopupOpen;
    public event Action<UIPopupName, bool> OnPopupClose;

    List<object> m_controllers = new List<object>();
    List<UIPopupName> m_popups = new List<UIPopupName>();

    public static UIMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new UIMgr();
        }
        return m_instance;
    }

    /// <summary>Setting it opens a popup on top of those open.</summary>
    public UIPopupName CurrentPopup
    {
        get { return m_popups.Count > 0 ? m_popups[m_popups.Count - 1] : UIPopupName.None; }
        set
        {
            m_popups.Add(value);
            OnPopupOpen?.Invoke(value);
        }
    }

    public bool IsPopupVisible()
    {
        return m_popups.Count > 0;
    }

    /// <summary>Closes the newest popup; nothing happens with none open.</summary>
    public void ClosePopup()
    {
        if (m_popups.Count == 0) return;
        UIPopupName popup = CurrentPopup;
        m_popups.RemoveAt(m_popups.Count - 1);
        OnPopupClose?.Invoke(popup, m_popups.Count == 0);
    }

    public void AddController<T>(T controller)
    {
        m_controllers.Add(controller);
    }

    /// <summary>Finds a controller by its own type or a base type.</summary>
    public T GetController<T>()
    {
        return m_controllers.OfType<T>().FirstOrDefault();
    }

    public void RemoveController<T>()
    {
        m_controllers.Remove(GetController<T>());
    }
}
