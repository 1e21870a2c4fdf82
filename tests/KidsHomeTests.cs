/*
 * Exercises the kids home. It is a horizontal scroll of seven video and game activities that
 * previews the selected one, autoplays playable games, records played items in a bounded history,
 * and sends premium items through the parental gate to offers or the paywall. Tests move through
 * the scroll with arrow clicks or synthetic drags and advance time with Host.Run. The durations
 * are chosen against the controller's constants: 8 s autoplay, 12 s minimum video time and a 250
 * drag threshold. The arrow counts below assume the order v_farm, g_colors, v_fruits, g_shapes,
 * v_sea, g_count, v_hello.
 */
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public class KidsHomeTests
{
    static KidsModeController Home => UIMgr.GetInstance().GetController<KidsModeController>();
    static AppController AppCtl => AppController.GetInstance();
    /// <summary>
    /// Id of the selected activity in whichever list, catalogue or history, is showing.
    /// </summary>
    static string Current => Home.GetCurrentActivity().ID;
    static bool Shown(string name) => GameObject.Find(name) != null;
    static bool Interactable(string arrow) => App.Find(arrow).GetComponent<Button>().interactable;

    /// <summary>
    /// Skips the tutorial at once; a running tutorial blocks autoplay and covers the home.
    /// </summary>
    static void Start(Action<JsonNode> config = null)
    {
        App.Start(config);
        App.Click("TutorialSkip");
    }

    /// <summary>
    /// Turns off the two offers that the premium button would otherwise open before the paywall.
    /// </summary>
    static void WithoutOffers(JsonNode config)
    {
        config["features"]["rateUsReward"]["enabled"] = false;
        config["features"]["referral"]["enabled"] = false;
    }

    /// <summary>Presses the right arrow, or for a negative count the left one.</summary>
    static void Right(int times = 1)
    {
        // The sign of the count picks the arrow and its size the number of clicks; a single host
        // step follows all of them.
        for (int i = 0; i < Math.Abs(times); i++) App.Click(times > 0 ? "RightArrow" : "LeftArrow");
        Host.Run(0.1f);
    }

    /// <summary>
    /// The same delta drives the begin, drag and end calls, so the swipe length is that delta. For
    /// example, -300 passes the 250 threshold and moves to the next item, while -100 does not.
    /// </summary>
    static void Drag(float x)
    {
        var e = new PointerEventData(null) { delta = new Vector2(x, 0) };
        Home.scroll.OnBeginDrag(e);
        Home.scroll.OnDrag(e);
        Home.scroll.OnEndDrag(e);
    }

    /// <summary>
    /// Steps a frame so network listeners see the change.
    /// </summary>
    static void Offline(bool offline)
    {
        Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        Host.Run(0.1f);
    }

    [Fact]
    public void ANewInstallFillsTheScrollPreviewsTheFirstItemAndRunsTheTutorial()
    {
        App.Start();
        // A fresh install fills the scroll with seven items, previews the first, and turns the
        // left arrow off.
        Assert.Equal(7, App.Find("ActivitiesScroll").transform.childCount);
        Assert.Equal("v_farm", Current);
        Assert.Equal("Animals - Old MacDonald", App.Text("VideoTitle"));
        Assert.True(Home.kidsVideo.player.isPlaying);
        Assert.False(Interactable("LeftArrow"));
        Assert.True(TutorialMgr.GetInstance().IsTutorialRunning());
        App.Click("TutorialSkip");
        Assert.False(Shown("TutorialSkip") || TutorialMgr.GetInstance().IsTutorialRunning());
        // With no history yet the switch does nothing, and a first run opens no gift.
        App.Click("HistorySwitch");
        Assert.False(Home.IsOnHistory());
        Assert.False(Shown("UI - New Content"));
    }

    [Fact]
    public void AReturningInstallGetsTheGiftOnceAndAReentryKeepsTheLastItem()
    {
        // The pref is written in the config hook, after the prefs file was deleted and before the
        // first frame. The start therefore acts as a later run: the gift opens with two icons and
        // the push request is logged.
        App.Start(config => PlayerPrefs.SetInt("TutorialDone", 1));
        Assert.Equal(2, NewContentController.instance.activitiesParent.childCount);
        Assert.True(AppCtl.GetActivity("g_colors").GiftGiven);
        Assert.False(AppCtl.GetActivity("g_shapes").GiftGiven);
        Assert.True(App.Logged("Push permission requested"));
        NewContentController.Close();
        Right();
        // Leaving for the parents' area removes the home, so going offline there opens no popup.
        App.Click("Parents");
        Host.Run(0.1f);
        Assert.Null(UIMgr.GetInstance().GetController<IHome>());
        Offline(true);
        Assert.False(Shown("OfflinePopup"));
        Offline(false);
        // Switching back rebuilds the home on the last selected item, and the gift does not
        // reopen.
        AppCtl.SwitchHomeMode();
        Host.Run(0.1f);
        Assert.Equal("g_colors", Current);
        Assert.Null(NewContentController.instance);
    }

    [Fact]
    public void StartingOfflineOpensTheOfflinePopupWithOnlyDownloadedItems()
    {
        // Both the pref and the offline state are set before the first frame, so the home starts
        // with an empty scroll and the popup.
        App.Start(config => { PlayerPrefs.SetInt("TutorialDone", 1); Application.internetReachability = NetworkReachability.NotReachable; });
        Assert.True(Shown("OfflinePopup"));
        Assert.Equal(0, App.Find("ActivitiesScroll").transform.childCount);
        App.Click("OfflinePopupClose");
        // 9 s is past the 8 s autoplay, yet with nothing downloaded nothing plays.
        Host.Run(9f);
        Assert.False(Shown("VideoBackground") || Shown("Play") || Home.kidsVideo.player.isPlaying);
    }

    [Fact]
    public void BrowsingPreviewsEachItemAndTurnsTheArrowsOffAtTheEnds()
    {
        Start();
        Right();
        Assert.Equal("g_colors", Current);
        Assert.True(Shown("GameBackground") && Home.kidsVideo.player.isLooping);
        // A game preview loops a placeholder image URL; the video preview after it does not loop.
        Assert.Equal("https://content.server/blank.png", Home.kidsVideo.player.url);
        Right();
        Assert.True(Shown("VideoBackground") && !Home.kidsVideo.player.isLooping);
        // 13 s on the video passes the 12 s minimum, so dragging away adds v_fruits to history.
        Host.Run(13f);
        Drag(-300);
        Assert.Equal("g_shapes", Current);
        Assert.Equal("v_fruits", ActivityHistoryMgr.GetInstance().GetHistory().Single().ID);
        Assert.True(App.Logged("activity_select {source=horizontal_scroll, activity=g_shapes"));
        // g_shapes is locked, so it shows the premium background instead of a preview.
        Assert.True(Shown("PremiumBackground") && !Shown("VideoScreen"));
        Drag(-100);
        Assert.Equal("g_shapes", Current);
        Drag(300);
        Assert.Equal("v_fruits", Current);
        // From v_fruits, five steps reach v_hello, the last item, where the right arrow turns off.
        Right(5);
        Assert.Equal("v_hello", Current);
        Assert.False(Interactable("RightArrow"));
        Assert.True(Interactable("LeftArrow"));
    }

    [Fact]
    public void AutoplayLaunchesAPlayableGameUnlessSomethingStopsIt()
    {
        // App.Start leaves the tutorial running, which keeps autoplay from entering the game
        // during the first 9 s.
        App.Start();
        Right();
        Host.Run(9f);
        Assert.False(App.Logged("Game g_colors entered"));
        App.Click("TutorialSkip");
        // A tap on the video screen stops autoplay. So does a gate left open, and a gate left open
        // while moving back to g_colors.
        App.Click("VideoScreen");
        Host.Run(9f);
        App.Click("VideoScreen");
        Assert.False(App.Logged("Game g_colors entered"));
        Right(2);
        App.Click("Premium");
        App.Gate(false);
        Host.Run(9f);
        Assert.False(App.Logged("Game g_shapes entered"));
        App.Click("Premium");
        App.Click("LeftArrow");
        App.Click("LeftArrow");
        Host.Run(9f);
        Assert.False(App.Logged("Game g_colors entered"));
        // A wrong answer closes the gate with g_colors still selected, and 8.1 s later autoplay
        // enters it.
        App.Gate(false);
        Host.Run(8.1f);
        Assert.True(App.Logged("Game g_colors entered by autoplay"));
        Assert.Equal(AppScreen.Activity, AppCtl.appScreen);
        Assert.False(Shown("KidsMode"));
    }

    [Fact]
    public void PlayTogglesAVideoOrEntersAGameWhoseCompletionSelectsTheNextItem()
    {
        Start();
        // On a video, Play toggles full screen.
        App.Click("Play");
        Assert.True(Home.kidsVideo.IsFullScreen());
        App.Click("Play");
        Assert.False(Home.kidsVideo.IsFullScreen());
        Right();
        App.Click("Play");
        Assert.True(App.Logged("Game g_colors entered"));
        Assert.False(Shown("KidsMode"));
        // Completing the game and exiting selects the next item, g_colors to v_fruits, and adds
        // the game to history.
        ActivityPlaylistMgr.GetInstance().SetCompleted();
        AppCtl.ExitGame(false);
        Host.Run(0.1f);
        Assert.Equal("v_fruits", Current);
        Assert.Equal(AppScreen.Home, AppCtl.appScreen);
        Assert.Equal("g_colors", ActivityHistoryMgr.GetInstance().GetHistory().Single().ID);
    }

    [Fact]
    public void AVideoEntersHistoryPastTheMinimumAndOnlyOnePlayedToItsEndOffersTheQuiz()
    {
        Start();
        // Sets the stub video length. 11.5 s stays under the 12 s minimum, so leaving and coming
        // back adds no history.
        VideoPlayer.hostLength = 13;
        Host.Run(11.5f);
        Right();
        App.Click("LeftArrow");
        Assert.False(Shown("PuzzleTest") || ActivityHistoryMgr.GetInstance().ShouldShowHistory());
        App.Click("Play");
        // Played full screen to its 13 s end, the video leaves full screen, enters history, opens
        // the quiz and moves the selection to g_colors. The open quiz then blocks autoplay.
        Host.Run(13.1f);
        Assert.False(Home.kidsVideo.IsFullScreen());
        Assert.Equal("v_farm", ActivityHistoryMgr.GetInstance().GetHistory().Single().ID);
        Assert.True(Shown("PuzzleTest") && App.Logged("minigame_test_enter {activity=v_farm,"));
        Assert.Equal("g_colors", Current);
        Host.Run(9f);
        Assert.False(App.Logged("Game g_colors entered"));
        // Previewing v_fruits to its end does not open a second quiz.
        Right();
        Host.Run(13.1f);
        Assert.Single(App.Log, l => l.Contains("minigame_test_enter"));
    }

    [Fact]
    public void HistoryUnlocksWithItsFirstEntryAndItsArrowsAreMirroredAndFollowItsReorder()
    {
        Start();
        // An exit without completion keeps the selection, so steps 1 then 4 play g_colors and then
        // g_count, leaving history g_count, g_colors.
        foreach (int step in new[] { 1, 4 })
        {
            Right(step);
            App.Click("Play");
            AppCtl.ExitGame(false);
        }
        Host.Run(0.1f);
        // History opens on the newest entry with its right arrow off, so the arrows run opposite
        // to the catalogue.
        App.Click("HistorySwitch");
        Assert.True(Home.IsOnHistory());
        Assert.True(Shown("ActivitiesIcon") && App.Logged("Analytics history_enter"));
        Assert.Equal("g_count", Current);
        Assert.False(Interactable("RightArrow"));
        App.Click("LeftArrow");
        Assert.Equal("g_colors", Current);
        // Replaying g_colors moves it to the front of the history; the selection stays on it while
        // the arrows follow the new order.
        App.Click("Play");
        AppCtl.ExitGame(false);
        Assert.True(Current == "g_colors" && Interactable("LeftArrow"));
        Right(-1);
        Assert.False(Interactable("LeftArrow"));
        Right();
        Assert.True(Current == "g_colors" && Shown("GameBackground") && Shown("Play"));
        App.Click("Play");
        // Three entries: one from the loop, and one from each of the two Play clicks above.
        Assert.Equal(3, App.Log.Count(l => l.Contains("Game g_colors entered")));
        AppCtl.ExitGame(false);
        // Leaving history returns to the catalogue's first item.
        App.Click("HistorySwitch");
        Assert.False(Home.IsOnHistory());
        Assert.Equal("v_farm", Current);
    }

    [Fact]
    public void HistoryIsNewestFirstWithoutRepeatsAndBounded()
    {
        App.Start();
        var history = ActivityHistoryMgr.GetInstance();
        var removed = new List<string>();
        history.OnRemove += a => removed.Add(a.ID);
        // Adds the seven catalogue items in order, then g_colors again. The bound of six evicts
        // v_farm when v_hello arrives, and the repeat moves g_colors to the front instead of
        // adding it twice.
        foreach (var activity in AppCtl.GetActivities(true, false, true)) history.Add(activity);
        history.Add(AppCtl.GetActivity("g_colors"));
        Assert.Equal(new[] { "g_colors", "v_hello", "g_count", "v_sea", "g_shapes", "v_fruits" }, history.GetHistory().Select(a => a.ID));
        Assert.Equal(new[] { "v_farm" }, removed);
    }

    [Fact]
    public void PremiumOpensRateUsThenReferralThenThePaywallBehindTheGateWhenOnline()
    {
        Start();
        // Three steps land on the locked g_shapes.
        Right(3);
        App.Click("Premium");
        // A wrong answer opens nothing. Each right answer then opens the next offer in turn:
        // rate-us, then referral, then the paywall.
        App.Gate(false);
        Assert.False(Shown("RateUsReward"));
        string[] opened = { "RateUsReward", "Referral" };
        foreach (var popup in opened)
        {
            App.Click("Premium");
            App.Gate(true);
            Assert.True(Shown(popup));
            App.Click(popup + "Close");
        }
        App.Click("Premium");
        App.Gate(true);
        Assert.True(Shown("PayMain") && UIMgr.GetInstance().CurrentPopup == UIPopupName.Premium);
        Start(config =>
        {
            WithoutOffers(config);
            config["experiments"] = new JsonArray("EID237");
        });
        Right(3);
        App.Click("Premium");
        // Being offline when the gate is passed keeps the paywall from opening.
        Offline(true);
        App.Gate(true);
        Assert.NotEqual(UIPopupName.Premium, UIMgr.GetInstance().CurrentPopup);
        Offline(false);
        App.Click("OfflinePopupClose");
        // Two steps from g_shapes reach g_count. With EID237 set, a right answer there is expected
        // to log a cancelled purchase of year.
        Right(2);
        App.Click("Premium");
        App.Gate(true);
        Assert.True(App.Logged("Store: the purchase of year ended Cancelled"));
    }

    [Fact]
    public void DeepLinksAreRunAndConsumed()
    {
        // The launch URL is set in the config hook, so the app starts on v_sea; the link runs once
        // and its action is then cleared.
        Start(config => Application.absoluteURL = "app://launch_activity?activity_id=v_sea");
        Assert.Equal("v_sea", Current);
        Assert.Single(App.Log, l => l.Contains("Deep link opened"));
        Assert.Null(DeepLinkMgr.GetInstance().CurrentDeeplink.Action);
        Application.ActivateDeepLink("app://launch_activity?activity_id=g_count");
        App.Click("Play");
        // A link that arrives while g_count plays waits until the game exits.
        Application.ActivateDeepLink("app://launch_activity?activity_id=v_fruits");
        Assert.Equal("g_count", Current);
        AppCtl.ExitGame(false);
        Assert.Equal("v_fruits", Current);
        // The paywall link preselects the product named in its query.
        Application.ActivateDeepLink("app://paywall?product=month");
        Assert.Equal("month", SubscriptionController.GetInstance().payment.GetProductToBuy().InternalID);
        SubscriptionController.GetInstance().Hide();
        Application.ActivateDeepLink("app://offer");
        Host.Run(0.1f);
        Assert.True(Shown("Offer"));
        Application.ActivateDeepLink("app://referral");
        Assert.True(Shown("Referral"));
        Application.ActivateDeepLink("app://show_forparents");
        Host.Run(0.1f);
        Assert.False(Shown("KidsMode"));
        Assert.Null(DeepLinkMgr.GetInstance().CurrentDeeplink.Action);
    }

    [Fact]
    public void GoingOfflineKeepsTheDownloadedItemsUntilOnlineAndAResumeOffersTheOfflinePopup()
    {
        Start();
        Right();
        Offline(true);
        // While offline, the scroll keeps only the selected item.
        Assert.Equal(1, App.Find("ActivitiesScroll").transform.childCount);
        App.Click("OfflinePopupClose");
        Host.Run(0.1f);
        // Simulates a resume; being offline at that moment brings the popup back.
        Host.Broadcast("OnApplicationPause", false);
        Assert.True(Shown("OfflinePopup"));
        Offline(false);
        Assert.Equal(7, App.Find("ActivitiesScroll").transform.childCount);
        Assert.Equal("g_colors", Current);
    }

    [Fact]
    public void APurchaseFromTheHomeReselectsTheItemNowPlayable()
    {
        Start(WithoutOffers);
        Right(3);
        Assert.True(Shown("PremiumBackground") && Shown("Lock") && !Shown("Play"));
        App.Click("Premium");
        App.Gate(true);
        // The next store purchase succeeds, so after Later the item unlocks in place and can be
        // played.
        RalrezoIAP.GetInstance().SetNextPurchaseOutcome(RalrezoIAP.PurchaseStatus.Success);
        App.Click("Buy");
        Host.Run(0.1f);
        App.Click("Later");
        Host.Run(0.1f);
        Assert.True(Shown("GameBackground") && !Shown("Lock"));
        App.Click("Play");
        Assert.True(App.Logged("Game g_shapes entered"));
    }

    [Fact]
    public void TheKidsModeConfigReplacesTheDefaultsAndAMissingKeyKeepsTheCurrentOne()
    {
        App.Start();
        // Defaults are 8 s, 12 s, 250 and 2; they are static fields, so each App.Start restores
        // them.
        Assert.Equal((8, 12, 250f, 2), (KidsModeController.AUTOPLAY_TIME, KidsModeController.MIN_VIDEO_PLAYTIME_TO_HISTORY, KidsModeController.SCROLL_THRESHOLD, KidsModeController.MAX_NEW_CONTENT));
        // The partial config names only minVideoPlaytime. Two home switches rebuild the controller
        // so it applies the change, and AUTOPLAY_TIME keeps 8.
        ConfigJSONReader.Load("{\"features\":{\"kidsMode\":{\"minVideoPlaytime\":3}}}");
        AppCtl.SwitchHomeMode();
        AppCtl.SwitchHomeMode();
        Host.Run(0.1f);
        Assert.Equal((8, 3), (KidsModeController.AUTOPLAY_TIME, KidsModeController.MIN_VIDEO_PLAYTIME_TO_HISTORY));
    }
}
