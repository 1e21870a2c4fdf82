/*
 * Covers the new-content gift popup, the catalogue and the download queue behind it. The gift test
 * walks the popup's timed animation in Host.Run steps: the icons load, the gift opens, stars fly,
 * and the icons appear, hide, then land spun and scaled before the popup closes itself. The other
 * tests check the second-run trigger, an empty gift, a missing file, the catalogue filters and
 * download ordering.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewContentTests
{
    static AppController AppCtl => AppController.GetInstance();
    static List<Transform> Children(Transform parent) => parent.Cast<Transform>().ToList();

    [Fact]
    public void TheGiftThrowsPlacesAndSpinsTheNewActivitiesThenCloses()
    {
        App.Start();
        NewContentController.Open(AppCtl.GetNewActivities());
        var popup = NewContentController.instance;
        Assert.Equal(UIPopupName.NewContent, UIMgr.GetInstance().CurrentPopup);
        // A second Open while the popup shows reuses the instance and logs the enter event only
        // once.
        NewContentController.Open(AppCtl.GetNewActivities());
        Assert.Same(popup, NewContentController.instance);
        Assert.Single(App.Log, l => l.StartsWith("Analytics new_content_enter"));
        Host.Run(0.2f);
        var icons = Children(popup.activitiesParent);
        Assert.Equal(3, icons.Count);
        Assert.All(icons, i => Assert.NotNull(i.GetComponent<Image>().sprite));
        App.Click("Gift");
        // Timings after the gift tap: stars by 1.1 s, the first icon visible at 3.2 s and hidden
        // 0.6 s later, and all icons placed by 8.8 s.
        Host.Run(1.1f);
        var stars = Children(popup.starsParent);
        Assert.Contains(stars, s => s.gameObject.activeSelf && s.localPosition.y > -200);
        Host.Run(2.1f);
        Assert.True(icons[0].gameObject.activeSelf);
        Host.Run(0.6f);
        Assert.False(icons[0].gameObject.activeSelf);
        Host.Run(5f);
        // Three icons sit 200 apart around 0, each turned 1440 degrees, which is four full turns.
        Assert.Equal(new[] { -200f, 0, 200 }, icons.Select(i => ((RectTransform)i).anchoredPosition.x));
        Assert.All(icons, i => Assert.True(i.gameObject.activeSelf && i.localEulerAngles.z == 1440 && i.localScale.x == 1 && i.localPosition.y == 100));
        // Four more seconds and the popup removes itself and frees the popup slot.
        Host.Run(4f);
        Assert.Null(NewContentController.instance);
        Assert.Null(GameObject.Find("UI - New Content"));
        Assert.False(UIMgr.GetInstance().IsPopupVisible());
    }

    [Fact]
    public void TheNextRunOfAnInstallThatEndedItsTutorialOpensTheGift()
    {
        App.Start();
        App.Click("TutorialSkip");
        // keepPrefs keeps the tutorial-done pref, so the second start counts as a later run.
        App.Start(keepPrefs: true);
        Assert.NotNull(NewContentController.instance);
    }

    [Fact]
    public void AnEmptyGiftStillClosesAndAMissingFileLoadsNothing()
    {
        App.Start();
        NewContentController.Open(new List<ActivityInterface>());
        App.Click("Gift");
        // 12 s covers the whole sequence, even with no icons.
        Host.Run(12f);
        Assert.Null(NewContentController.instance);
        bool loaded = false;
        // A 404 is logged and the callback is skipped.
        ResourcesMgr.instance.LoadFromURL("https://content.server/none.png", DownloaderMgr.TypeResource.IMAGE, r => loaded = true);
        Host.Run(0.1f);
        Assert.False(loaded);
        Assert.True(App.Logged("Download: https://content.server/none.png: HTTP/1.1 404 Not Found"));
    }

    [Fact]
    public void TheCatalogueIsFilteredAndDownloaded()
    {
        App.Start();
        // The flag sets give 7, 3, 5 and 0 items; once farm is marked as given, it drops out of
        // the new list.
        Assert.Equal(7, AppCtl.GetActivities(true, false, true).Count);
        Assert.Equal(new[] { "g_colors", "g_shapes", "g_count" }, AppCtl.GetActivities(false, false, true).Select(a => a.ID));
        Assert.Equal(5, AppCtl.GetActivities(true, false, false).Count);
        Assert.Empty(AppCtl.GetActivities(true, true, true));
        Assert.Null(AppCtl.GetActivity("unknown"));
        var farm = AppCtl.GetActivity("v_farm");
        farm.GiftGiven = true;
        Assert.Equal(new[] { "g_colors", "g_shapes" }, AppCtl.GetNewActivities().Select(a => a.ID));
        farm.Download();
        AppCtl.GetActivity("g_count").Download();
        // Downloads finish only on a later frame. After that frame the middle-flag query lists
        // farm alone, not g_count.
        Assert.False(farm.IsDownloaded());
        Host.Run(0.1f);
        Assert.Equal(new[] { farm }, AppCtl.GetActivities(true, true, true));
    }

    [Fact]
    public void NewDownloadsGoFirstOnlyWithPriority()
    {
        App.Start();
        var order = new List<string>();
        void Download(string file) => DownloaderMgr.GetInstance().Download("https://content.server/" + file, r => order.Add(file));
        // One second lets the startup downloads finish, so only these six are recorded.
        Host.Run(1f);
        DownloaderMgr.GetInstance().SetNewDownloadsPriority(false);
        Download("a"); Download("b"); Download("c");
        Host.Run(0.1f);
        DownloaderMgr.GetInstance().SetNewDownloadsPriority(true);
        Download("d"); Download("e"); Download("f");
        Host.Run(0.1f);
        // Without priority, a, b and c keep queue order. With priority, d starts first and f, the
        // newest one waiting, goes ahead of e.
        Assert.Equal("abcdfe", string.Concat(order));
    }
}
