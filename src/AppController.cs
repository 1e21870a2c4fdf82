using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;

public enum AppScreen
{
    Home,
    Activity
}

/// <summary>
/// The game's start, in the Main scene: loads the config, texts and catalogue, reads the account
/// and creates the subscription.
/// </summary>
public class AppController : MonoBehaviour
{
    const string LAST_ACTIVITY = "LastActivity";

    static AppController m_instance;

    public AppScreen appScreen = AppScreen.Home;

    List<ActivityInterface> m_activities = new List<ActivityInterface>();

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
        LoadCatalogue(ResourcesMgr.instance.LoadFromResources<TextAsset>("catalogue").text);
        RalrezoManager.GetInstance().RefreshUser(null);
    }

    void Start()
    {
        SubscriptionController.Create();
    }

    void LoadCatalogue(string serialized)
    {
        var options = new JsonSerializerOptions { IncludeFields = true };
        foreach (JsonElement activity in JsonDocument.Parse(serialized).RootElement.EnumerateArray())
        {
            bool video = activity.GetProperty("Type").GetString() == "video";
            m_activities.Add((ActivityInterface)activity.Deserialize(video ? typeof(ActivityVideoRaw) : typeof(ActivityInterface), options));
        }
    }

    public List<ActivityInterface> GetActivities(bool withVideos, bool onlyDownloaded, bool withPremium)
    {
        return m_activities.FindAll(a => (withVideos || !(a is ActivityVideoRaw)) && (!onlyDownloaded || a.IsDownloaded()) && (withPremium || !a.Premium));
    }

    /// <summary>Null for an id the catalogue lacks.</summary>
    public ActivityInterface GetActivity(string id)
    {
        return m_activities.Find(a => a.ID == id);
    }

    public ActivityInterface GetLastActivity()
    {
        return GetActivity(PlayerPrefs.GetString(LAST_ACTIVITY));
    }

    public void SetLastActivity(ActivityInterface activity)
    {
        PlayerPrefs.SetString(LAST_ACTIVITY, activity.ID);
    }

    /// <summary>The new activities whose gift was not given yet.</summary>
    public List<ActivityInterface> GetNewActivities()
    {
        return m_activities.FindAll(a => a.New && !a.GiftGiven);
    }
}
