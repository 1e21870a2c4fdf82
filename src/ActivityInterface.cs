using System.Collections.Generic;
using UnityEngine;
using Belsadex.Bravetor.Model;

/// <summary>
/// An activity of the catalogue: a video, or a game outside this program.
/// </summary>
public class ActivityInterface
{
    public string ID;
    public string Type;
    public string Partner;
    public string DisplayName;
    public string PreviewURL;
    public string IconURL;
    public string ContentURL;
    public bool Premium;
    public bool New;
    public List<Word> words = new List<Word>();
    public CategoryManager _categoryManager;

    /// <summary>Whether the new-content gift was given for it; kept across runs.</summary>
    public bool GiftGiven
    {
        get { return PlayerPrefs.GetInt("GiftGiven_" + ID) == 1; }
        set { PlayerPrefs.SetInt("GiftGiven_" + ID, value ? 1 : 0); }
    }

    public TopicManager GetTopicMgr()
    {
        return _categoryManager._topicManager;
    }

    public bool IsDownloaded()
    {
        return DownloaderMgr.GetInstance().IsDownloaded(ContentURL);
    }

    public void Download()
    {
        DownloaderMgr.GetInstance().Download(ContentURL, request => { });
    }

    /// <summary>A game runs outside this program: the app's screen becomes the activity's and the
    /// home is hidden until AppController.ExitGame.</summary>
    public virtual void EnterActivity(bool autoplayed)
    {
        AppController.GetInstance().appScreen = AppScreen.Activity;
        UIMgr.GetInstance().GetController<IHome>().gameObject.SetActive(false);
        ActivityPlaylistMgr.GetInstance().Enter(this);
        DebugSystem.Log("Game " + ID + " entered" + (autoplayed ? " by autoplay" : ""));
    }
}
