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
/// The game's start, in the Main scene: loads the config, texts and catalogue, reads the account,
/// creates the subscription and shows the home of the current mode. This program holds the kids
/// home only: the educators home is outside it, so nothing is shown in that mode.
/// </summary>
public class AppController : MonoBehaviour
{
    const string LAST_ACTIVITY = "LastActivity";
    const string HOME_MODE = "HomeMode";
    const string KIDS_HOME = "UI/KidsMode";

    public enum HomeMode
    {
        Kids,
        Educators
    }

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
        ShowHome();
    }

    void ShowHome()
    {
        if (PlayerPrefs.GetInt(HOME_MODE) == (int)HomeMode.Kids)
        {
            Instantiate(ResourcesMgr.instance.LoadFromResources<IHome>(KIDS_HOME));
        }
    }

    /// <summary>Tears the current home down and shows the other mode's, keeping the mode.</summary>
    public void SwitchHomeMode()
    {
        IHome home = UIMgr.GetInstance().GetController<IHome>();
        if (home != null)
        {
            home.Destroy();
        }

        PlayerPrefs.SetInt(HOME_MODE, 1 - PlayerPrefs.GetInt(HOME_MODE));
        ShowHome();
    }

    /// <summary>How an activity returns: the home is shown again and the playlist exits.</summary>
    public void ExitGame(bool fullScreen)
    {
        appScreen = AppScreen.Home;

        IHome home = UIMgr.GetInstance().GetController<IHome>();
        if (home != null)
        {
            home.Show();
        }

        ActivityPlaylistMgr.GetInstance().Exit(fullScreen);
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
