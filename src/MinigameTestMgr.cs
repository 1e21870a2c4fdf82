using UnityEngine;

/// <summary>
/// Opens the picture quiz after a video, where the config turns it on and the video teaches at
/// least four words.
/// </summary>
public class MinigameTestMgr
{
    const string FEATURE_MINIGAME_TEST = "minigameTest";
    const string RESOURCE_PREFAB = "MinigameTest/PuzzleTest";

    static MinigameTestMgr m_instance;

    MinigameTest m_minigame;
    KidsModeController m_home;

    public static MinigameTestMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new MinigameTestMgr();
        }
        return m_instance;
    }

    /// <summary>While a quiz is open, the home's autoplay is paused, also when the home selects
    /// another item behind it.</summary>
    public void SubscribeEvents(KidsModeController home)
    {
        m_home = home;
        home.scroll.OnActivitySelected += OnActivitySelected;
    }

    public void UnsubscribeEvents(KidsModeController home)
    {
        home.scroll.OnActivitySelected -= OnActivitySelected;
        m_home = null;
    }

    void OnActivitySelected(ActivityInterface activity)
    {
        if (m_minigame != null)
        {
            m_home.PauseAutoplay();
        }
    }

    /// <summary>Whether the quiz opened, at the config's level: only after a video played to its
    /// end, and never over another quiz.</summary>
    public bool TryCreate(ActivityInterface activity)
    {
        JSON feature = ConfigJSONReader.getFeature(FEATURE_MINIGAME_TEST);
        if (m_minigame != null || !ActivityPlaylistMgr.GetInstance().IsCompleted() || !feature.ToBoolean("enabled") || activity.words.Count < 4)
        {
            return false;
        }

        m_minigame = Object.Instantiate(ResourcesMgr.instance.LoadFromResources<MinigameTest>(RESOURCE_PREFAB));
        m_minigame.Init(feature.ToInt("level"), activity);

        if (m_home != null)
        {
            m_home.PauseAutoplay();
        }
        return true;
    }

    public void Close()
    {
        Object.Destroy(m_minigame.gameObject);
        m_minigame = null;

        if (m_home != null)
        {
            m_home.PlayAutoplay();
        }
    }
}
