using UnityEngine;

/// <summary>
/// Base of the homes of the game's modes: the start of a home, its deep links, and the checks it
/// runs on opening.
/// </summary>
public abstract class IHome : MonoBehaviour
{
    const string PUSH_REQUESTED = "PushRequested";

    static bool m_homeShown;

    public GameObject controls;

    protected bool m_firstInit;
    protected bool m_isDestroying;

    void Awake()
    {
        SetupOnAwake();
    }

    void Start()
    {
        // Only the first home of the app's run counts as its first init.
        m_firstInit = !m_homeShown;
        m_homeShown = true;

        DeepLinkMgr.GetInstance().OnDeeplinkReceived += RunDeepLink;

        SetupEventContext();
        Setup();
        // After the home's own handlers: a purchase takes the locks off at once, and a deep link
        // held while a game ran runs once the game has returned.
        SubscriptionController.OnFinishSuccessful += RefreshUI;
        ActivityPlaylistMgr.GetInstance().OnExit += RunHeldDeepLink;
        SendEnterEvent();
        RunDeepLink();
    }

    void OnDestroy()
    {
        DeepLinkMgr.GetInstance().OnDeeplinkReceived -= RunDeepLink;
        SubscriptionController.OnFinishSuccessful -= RefreshUI;
        ActivityPlaylistMgr.GetInstance().OnExit -= RunHeldDeepLink;
    }

    /// <summary>Videos play in the home, so only a game's exit can have held a deep link.</summary>
    void RunHeldDeepLink(ActivityInterface activity, bool completed, bool fullScreen)
    {
        if (!(activity is ActivityVideoRaw))
        {
            RunDeepLink();
        }
    }

    protected abstract void SetupOnAwake();
    protected abstract void Setup();
    protected abstract void SetupEventContext();
    protected abstract void SendEnterEvent();
    protected abstract void RunDeepLink();
    public abstract void RefreshUI();

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Destroy()
    {
        Destroy(gameObject);
    }

    public void HideControls()
    {
        controls.SetActive(false);
    }

    public bool IsActivityPlayable(ActivityInterface activity)
    {
        return activity != null && (!activity.Premium || RalrezoManager.GetInstance().user.Subscribed);
    }

    /// <summary>Asks for the push permission once per install.</summary>
    protected void ShowPushNotificationRequest()
    {
        if (PlayerPrefs.GetInt(PUSH_REQUESTED) == 0)
        {
            PlayerPrefs.SetInt(PUSH_REQUESTED, 1);
            PushNotifications.RequestPermission();
        }
    }

    /// <summary>A subscribed user who is online has the account read again, with the wait screen
    /// up until the server answers. Returns whether that check started.</summary>
    protected bool TryToCheckPurchases()
    {
        if (!RalrezoManager.GetInstance().user.Subscribed || !NetworkMgr.GetInstance().HasInternetConnection())
        {
            return false;
        }

        WaitScreen.Show();
        RalrezoManager.GetInstance().RefreshUser((bool success) =>
        {
            WaitScreen.Hide();
            RefreshUI();
        });
        return true;
    }

    protected void ShowReferral(string feature)
    {
        ReferralController.TryCreate("launcher", feature);
    }
}
