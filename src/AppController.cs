using UnityEngine;
using UnityEngine.EventSystems;

public enum AppScreen
{
    Home,
    Activity
}

/// <summary>
/// The game's start, in the Main scene: loads the config and texts, reads the account and creates
/// the subscription.
/// </summary>
public class AppController : MonoBehaviour
{
    static AppController m_instance;

    public AppScreen appScreen = AppScreen.Home;

    public static AppController GetInstance()
    {
        return m_instance;
    }

    public static void SetInputBlocked(bool blocked)
    {
        EventSystem.current.enabled = !blocked;
    }

    void Awake()
    {
        m_instance = this;

        ConfigJSONReader.Load(ResourcesMgr.instance.LoadFromResources<TextAsset>("config").text);
        Localization.Load(ResourcesMgr.instance.LoadFromResources<TextAsset>("texts").text);
        RalrezoManager.GetInstance().RefreshUser(null);
    }

    void Start()
    {
        SubscriptionController.Create();
    }
}
