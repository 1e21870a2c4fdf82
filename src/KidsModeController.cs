/*
 * Drives the kids launcher: a scroll holding an activities list and a history list, a preview area
 * above it, and an autoplay timer. Setup reads config into the static tuning values and wires the
 * scroll, playlist, history, network, popup and subscription events. It also decides whether the
 * tutorial, the new-content popup or the offline popup appears. Selecting an item first tears down
 * the current preview in OnActivityChange; the scroll's OnActivitySelected handler then builds a
 * video, interactable or premium preview. Update counts autoplay time, and when it reaches
 * AUTOPLAY_TIME the selected activity may be launched; OnExitPlaylist restores the launcher when
 * that activity ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Belsadex.Lingokids.Analytics;

public class KidsModeController : IHome
{
    /// <summary>
    /// The history scroll runs mirrored to the arrows: RefreshArrows, IsFirstActivitySelected and
    /// IsLastActivitySelected swap its first and last.
    /// </summary>
    const int ACTIVITIES_SCROLL_INDEX = 1;
    const int HISTORY_SCROLL_INDEX = 0;

#region Controller Constants
    /// <summary>
    /// Feature name and keys that FetchConfig looks up in the config JSON.
    /// </summary>
    const string FEATURE_KIDS_MODE = "kidsMode";
    const string FEATURE_KEY_AUTOPLAY_TIME = "autoplayTime";
    const string FEATURE_KEY_MIN_VIDEO_PLAYTIME_TO_HISTORY = "minVideoPlaytime";
    const string FEATURE_KEY_SCROLL_THRESHOLD = "scrollThreshold";
    const string FEATURE_KEY_MAX_NEW_CONTENT = "maxNewContent";

    /// <summary>
    /// Defaults used when the config lacks a key: autoplay after 5 seconds, 10 seconds of video
    /// before it enters history, a scroll threshold of 300, and at most 5 items in the new-content
    /// popup. They are static, so a value read by one FetchConfig stays in effect for later
    /// instances too.
    /// </summary>
    private static int m_AUTOPLAY_TIME = 5;
    private static int m_MIN_VIDEO_PLAYTIME_TO_HISTORY = 10;
    private static float m_SCROLL_THRESHOLD = 300.0f;
    private static int m_MAX_NEW_CONTENT = 5;

    /// <summary>
    /// Read-only views of the tuning values; only FetchConfig writes them.
    /// </summary>
    public static int AUTOPLAY_TIME
    {
        get { return m_AUTOPLAY_TIME; }
    }

    public static int MIN_VIDEO_PLAYTIME_TO_HISTORY
    {
        get { return m_MIN_VIDEO_PLAYTIME_TO_HISTORY; }
    }

    public static float SCROLL_THRESHOLD
    {
        get { return m_SCROLL_THRESHOLD; }
    }

    public static int MAX_NEW_CONTENT
    {
        get { return m_MAX_NEW_CONTENT; }
    }
#endregion

    [Header("Objects")]
    public GameObject selectImage;

    [Header("Scroll arrows")]
    public Button leftArrow;
    public Button rightArrow;

    /// <summary>
    /// Scene references filled in the inspector; the controller calls into them from Setup, Update
    /// and its handlers.
    /// </summary>
    [Header("Scripts")]
    public KidsModeActions actions;
    public KidsModeView view;
    public KidsVideoController kidsVideo;
    public KidsModeTutorial tutorial;
    public KidsModeScroll scroll;
    public KidsModeAnimations animations;
    public ChangeScrollButtonController changeScrollButton;

    /// <summary>
    /// Three overlay groups, one for each PreviewMode other than NONE; ChangePreviewMode keeps at
    /// most one of them visible.
    /// </summary>
    [Header("Preview Controls")]
    public PreviewModeContent videoMode;
    public PreviewModeContent interactableMode;
    public PreviewModeContent premiumMode;

    /// <summary>
    /// Which scroll is active; OnScrollChanged sets it and GetActivitiesMode reads it.
    /// </summary>
    public ActivitiesMode m_activitiesMode;

    /// <summary>
    /// Gates whether Autoplay adds frame time to timePassed. It starts true, so the countdown runs
    /// from the first frame unless something stops it.
    /// </summary>
    bool countTime = true;

    /// <summary>
    /// The activity whose preview or raw video is running. ExitPlayingActivity acts on it and
    /// OnExitPlaylist clears it.
    /// </summary>
    ActivityInterface m_playingActivity;
    /// <summary>
    /// False from RunActivity until OnExitPlaylist. While it is false, OnActivitySelected builds no
    /// preview and GoToEducatorsMode does nothing.
    /// </summary>
    bool m_playlistFinished = true;
    bool m_lastActivityCompleted;
    bool m_lastActivityFullScreen;
    /// <summary>
    /// Whether the pending selection change came from the user; only then does OnActivitySelected
    /// send the select analytics event.
    /// </summary>
    bool m_actionFromUser;
    /// <summary>
    /// Set in Setup and consumed by the next Update, which starts the tutorial once.
    /// </summary>
    bool m_showTutorial;

    PreviewMode m_previewMode;

    float timePassed;

    /// <summary>
    /// Runs each frame. The tutorial start is deferred here from Setup, and while a tutorial runs
    /// the autoplay timer does not advance at all.
    /// </summary>
    void Update()
    {
        if (m_showTutorial)
        {
            m_showTutorial = false;
            tutorial.StartTutorial();
            StopAutoplay();
        }
        else if (!TutorialMgr.GetInstance().IsTutorialRunning())
        {
            Autoplay();
        }
    }

    /// <summary>
    /// On resume from background, the offline popup is reopened if it should show.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if(!paused && OfflinePopupController.ShouldShow())
        {
            OfflinePopupController.Open();
        }
    }

    protected override void SetupOnAwake()
    {
        UIMgr.GetInstance().AddController<KidsModeController>(this);
        view.controller = this;

    }

    /// <summary>
    /// Order matters here: FetchConfig runs before any code reads the tuning values, and the scroll
    /// handlers are attached before scroll.Init so any event Init raises reaches them. On the first
    /// init no last activity is passed, so the scroll starts at its default item; later inits
    /// restore the saved one.
    /// </summary>
    protected override void Setup()
    {
        List<ActivityInterface> activities = AppController.GetInstance().GetActivities(true, false, true);
        DownloaderMgr.GetInstance().SetNewDownloadsPriority(true);

        FetchConfig();

        ActivityInterface lastActivity = null;

        if (!m_firstInit)
        {
            lastActivity = AppController.GetInstance().GetLastActivity();
        }

        scroll.OnScrollChanged += OnScrollChanged;
        scroll.OnActivitySelected += OnActivitySelected;
        scroll.OnDragStart += OnScrollDragStart;
        scroll.OnDragStop += OnScrollDragStop;
        scroll.Init(activities, lastActivity);

        // Offline, items that are not downloaded are dropped from the scroll; OnEnterOnline
        // restores them.
        if (!NetworkMgr.GetInstance().HasInternetConnection())
            scroll.RemoveNotDownloadedActivities();

        kidsVideo.OnEnd += OnVideoEnd;

        SubscribeEvents();

        // History stays locked until ActivityHistoryMgr says it should show; OnHistoryAdded
        // unlocks it.
        if (!ActivityHistoryMgr.GetInstance().ShouldShowHistory())
            scroll.AddLockedScroll(HISTORY_SCROLL_INDEX);

        UIMgr.GetInstance().GetController<IHome>().HideControls();

        m_showTutorial = TutorialMgr.GetInstance().HasToShowTutorial();

        // The push request and the offline popup are offered only when TryToCheckPurchases returns
        // false and no tutorial is due.
        if (!TryToCheckPurchases() && !TutorialMgr.GetInstance().HasToShowTutorial())
        {
            ShowPushNotificationRequest();

            if (OfflinePopupController.ShouldShow())
            {
                OfflinePopupController.Open();
            }
        }

        // New content is announced only on the first init, and only when no popup or tutorial is
        // competing for the screen.
        if (!UIMgr.GetInstance().IsPopupVisible() && !TutorialMgr.GetInstance().HasToShowTutorial() && m_firstInit)
        {
            CheckNewContent();
        }
    }

    /// <summary>
    /// Each subscription here needs a matching removal in UnsubscribeEvents, which Destroy calls.
    /// Without it the handlers stay attached to the singleton managers and static events.
    /// </summary>
    void SubscribeEvents()
    {
        ActivityPlaylistMgr.GetInstance().OnExit += OnExitPlaylist;
        ActivityHistoryMgr.GetInstance().OnAdd += OnHistoryAdded;
        ActivityHistoryMgr.GetInstance().OnRemove += OnHistoryRemoved;
        NetworkMgr.OnEnterOffline += OnEnterOffline;
        NetworkMgr.OnEnterOnline += OnEnterOnline;
        UIMgr.GetInstance().OnPopupOpen += OnPopupOpen;
        UIMgr.GetInstance().OnPopupClose += OnPopupClose;
        SubscriptionController.OnFinishSuccessful += OnSubscriptionBuySuccessful;
        MinigameTestMgr.GetInstance().SubscribeEvents(this);
    }

    void UnsubscribeEvents()
    {
        ActivityPlaylistMgr.GetInstance().OnExit -= OnExitPlaylist;
        ActivityHistoryMgr.GetInstance().OnAdd -= OnHistoryAdded;
        ActivityHistoryMgr.GetInstance().OnRemove -= OnHistoryRemoved;
        NetworkMgr.OnEnterOffline -= OnEnterOffline;
        NetworkMgr.OnEnterOnline -= OnEnterOnline;
        UIMgr.GetInstance().OnPopupOpen -= OnPopupOpen;
        UIMgr.GetInstance().OnPopupClose -= OnPopupClose;
        SubscriptionController.OnFinishSuccessful -= OnSubscriptionBuySuccessful;
        MinigameTestMgr.GetInstance().UnsubscribeEvents(this);
    }

    /// <summary>
    /// Each static tuning value is overridden only when its key is present in the kidsMode feature;
    /// a missing feature or key leaves the current value. For example, a config with only
    /// autoplayTime = 8 changes the autoplay delay and keeps the other defaults.
    /// </summary>
    private void FetchConfig()
    {
        JSON kidsMode = ConfigJSONReader.getFeature(FEATURE_KIDS_MODE);
        if (kidsMode != null)
        {
            if (kidsMode.fields.ContainsKey(FEATURE_KEY_AUTOPLAY_TIME))
            {
                m_AUTOPLAY_TIME = kidsMode.ToInt(FEATURE_KEY_AUTOPLAY_TIME);
            }
            if (kidsMode.fields.ContainsKey(FEATURE_KEY_MIN_VIDEO_PLAYTIME_TO_HISTORY))
            {
                m_MIN_VIDEO_PLAYTIME_TO_HISTORY = kidsMode.ToInt(FEATURE_KEY_MIN_VIDEO_PLAYTIME_TO_HISTORY);
            }
            if (kidsMode.fields.ContainsKey(FEATURE_KEY_SCROLL_THRESHOLD))
            {
                m_SCROLL_THRESHOLD = kidsMode.ToFloat(FEATURE_KEY_SCROLL_THRESHOLD);
            }
            if (kidsMode.fields.ContainsKey(FEATURE_KEY_MAX_NEW_CONTENT))
            {
                m_MAX_NEW_CONTENT = kidsMode.ToInt(FEATURE_KEY_MAX_NEW_CONTENT);
            }
        }
    }

    /// <summary>
    /// Resetting the timer here makes a return to the launcher count the full AUTOPLAY_TIME again;
    /// counting itself is not switched on.
    /// </summary>
    public override void Show()
    {
        base.Show();
        ResetAutoplay();
    }

    /// <summary>
    /// m_isDestroying is set before ExitPlayingActivity so that OnExitPlaylist, if it runs during
    /// that exit, skips creating a minigame test. Events are then unsubscribed before the
    /// controller is removed from UIMgr.
    /// </summary>
    public override void Destroy()
    {
        m_isDestroying = true;
        ExitPlayingActivity();
        UnsubscribeEvents();
        UIMgr.GetInstance().RemoveController<KidsModeController>();
        base.Destroy();
    }

    public void GoToEducatorsMode()
    {
        if (m_playlistFinished)
        {
            AppController.GetInstance().SwitchHomeMode();
        }
    }

    /// <summary>
    /// Sits behind the parental gate. The callback records the subscription analytics context for
    /// the selected activity and reports the result. On success with a connection it tries, in
    /// order, the rate-us reward, then referral, and only if neither showed, the PayMain
    /// subscription screen. In the EID237 experiment that screen is hidden right after showing and
    /// Buy is started directly.
    /// </summary>
    public void ShowPremiumScreen()
    {
        ParentalControl.Create((bool success, object[] parameters) =>
        {
            ActivityInterface activity = GetCurrentActivity();

            Events.ResetContextParams(Events.Context.Subscription);
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "launcher");
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, "activity");
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Activity, activity.ID);
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Partner, activity.Partner);

            Events.Subscription.SendSubscriptionParentalControl(success.ToString());
            if (success && NetworkMgr.GetInstance().HasInternetConnection())
            {
                Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Feature, "activity");

                bool shown = false;
                bool shownReferral = false;

                shown = RateUsRewardController.TryCreate();

                if (!shown)
                {
                    shownReferral = ReferralController.TryCreate("launcher","activity");
                }
                if (!shownReferral && !shown)
                {
                    if (ExperimentMgr.GetInstance().inExperiment("EID237"))
                    {
                        SubscriptionController.GetInstance().Show(false, SubscriptionScreen.Name.PayMain);
                        SubscriptionController.GetInstance().HideCurrentScreen();
                        SubscriptionController.GetInstance().Buy();
                    }
                    else
                    {
                        SubscriptionController.GetInstance().Show(false, SubscriptionScreen.Name.PayMain);
                    }
                }
            }
        });
    }

    /// <summary>
    /// OnActivityChange tears down the current preview before the scroll moves; the scroll's
    /// OnActivitySelected handler is where a new preview is built. At the end of the list this does
    /// nothing, and on history that end is the scroll's first item.
    /// </summary>
    public void SelectNextActivity(bool userAction = false, bool animated = true)
    {
        m_actionFromUser = userAction;
        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, Events.Value.Arrows);

        if (!IsLastActivitySelected())
        {
            OnActivityChange(GetCurrentActivity());
            scroll.GoNext(animated);
        }
    }

    public void SelectPreviousActivity(bool userAction = false)
    {
        m_actionFromUser = userAction;
        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, Events.Value.Arrows);

        if (!IsFirstActivitySelected())
        {
            OnActivityChange(GetCurrentActivity());
            scroll.GoPrevious();
        }
    }

    /// <summary>
    /// Unlike the arrow methods there is no bounds check, and the event source is recorded as a
    /// horizontal scroll. It is also used to reselect the current activity so that its preview is
    /// rebuilt.
    /// </summary>
    public void SelectActivity(ActivityInterface activity, bool userAction = false)
    {
        m_actionFromUser = userAction;
        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, Events.Value.Horizontal_Scroll);
        OnActivityChange(GetCurrentActivity());
        scroll.GoTo(activity);
    }
    /// <summary>
    /// Caps the list at MAX_NEW_CONTENT, selects its first entry and opens the popup. Only kept
    /// entries get GiftGiven: with 8 new items and a cap of 5, RemoveRange(5, 3) trims the last 3,
    /// and those stay unmarked.
    /// </summary>
    private void CheckNewContent()
    {
        List<ActivityInterface> activities = AppController.GetInstance().GetNewActivities();

        if (activities.Count > 0)
        {
            if (activities.Count > MAX_NEW_CONTENT)
            {
                activities.RemoveRange(MAX_NEW_CONTENT, activities.Count - MAX_NEW_CONTENT);
            }

            SelectActivity(activities[0]);
            NewContentController.Open(activities);

            for (int i = 0; i < activities.Count; i++)
            {
                activities[i].GiftGiven = true;
            }
        }
    }

    public ActivityInterface GetCurrentActivity()
    {
        return scroll.GetCurrentActivity();
    }

    /// <summary>
    /// Ignored while a tutorial runs or a popup is visible. The type is compared after ToLower, so
    /// "Video" also matches, and a video only toggles the preview player's screen mode. Any other
    /// type enters history at once, restores the system sleep timeout and marks the playlist
    /// unfinished until OnExitPlaylist.
    /// </summary>
    public void RunActivity(bool autoplayed = false)
    {
        if (!TutorialMgr.GetInstance().IsTutorialRunning() && !UIMgr.GetInstance().IsPopupVisible())
        {
            StopAutoplay();

            ActivityInterface activity = scroll.GetCurrentActivity();

            if (activity.Type.ToLower() == "video")
            {
                kidsVideo.ToggleScreenMode();
            }
            else
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;

                ActivityHistoryMgr.GetInstance().Add(activity);
                activity.EnterActivity(autoplayed);
                m_playlistFinished = false;
            }
        }
    }

    public void LoadVideo(string path)
    {
        kidsVideo.ChangeVideo(path);
    }

    /// <summary>
    /// The share of a raw video's accumulated play time spent in the small screen; for example, 3
    /// of 12 seconds gives 0.25. It returns 0 for other activities or when nothing has played,
    /// which also avoids dividing by zero.
    /// </summary>
    public float GetPreviewDurationPercentage()
    {
        float percentage = 0f;
        float accumulatedTime = kidsVideo.GetAccumulatedPlayTime();

        if (GetCurrentActivity() is ActivityVideoRaw && accumulatedTime > 0f)
        {
            percentage = kidsVideo.GetAccumSmallscreenPlayTime() / accumulatedTime;
        }

        return percentage;
    }

    /// <summary>
    /// A raw video is entered directly as its own preview, and the countdown is stopped since it is
    /// already playing. Any other activity plays its PreviewURL in the preview player and starts
    /// the countdown that may launch it.
    /// </summary>
    void RunPreview(ActivityInterface activity)
    {
        if (activity is ActivityVideoRaw)
        {
            ChangePreviewMode(PreviewMode.VIDEO);
            activity.EnterActivity(true);
            StopAutoplay();
        }
        else
        {
            ChangePreviewMode(PreviewMode.INTERACTABLE);
            kidsVideo.ChangeVideo(activity.PreviewURL, true);
            PlayAutoplay();
        }

        m_playingActivity = activity;
    }

    /// <summary>
    /// Only raw videos need an explicit exit, and the fullscreen state is passed along.
    /// m_playingActivity is not cleared here; OnExitPlaylist does that.
    /// </summary>
    void ExitPlayingActivity()
    {
        if (m_playingActivity != null && m_playingActivity is ActivityVideoRaw)
        {
            AppController.GetInstance().ExitGame(kidsVideo.IsFullScreen());
        }
    }

    /// <summary>
    /// A no-op while history should not show, so a locked history scroll is not entered from here.
    /// </summary>
    public void ChangeToHistory()
    {
        if (ActivityHistoryMgr.GetInstance().ShouldShowHistory())
        {
            StopAutoplay();
            scroll.GotoScroll(HISTORY_SCROLL_INDEX, false, true);
            RefreshArrows();
        }
    }

    public void ChangeToActivities()
    {
        StopAutoplay();
        scroll.GotoScroll(ACTIVITIES_SCROLL_INDEX, false, true);
        RefreshArrows();
    }

    public bool IsOnHistory()
    {
        return scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX;
    }

    int GetHistoryScrollCount()
    {
        return scroll.historyScroll.GetItemsCount();
    }

    /// <summary>
    /// An addition that makes history showable while it is locked unlocks the scroll and reveals
    /// the switch button. Arrows are refreshed because the new item can change whether the
    /// selection is first or last.
    /// </summary>
    void OnHistoryAdded(ActivityInterface activity)
    {
        if (scroll.HasLockedScroll(HISTORY_SCROLL_INDEX) && ActivityHistoryMgr.GetInstance().ShouldShowHistory())
        {
            changeScrollButton.Show();
            scroll.RemoveLockedScroll(HISTORY_SCROLL_INDEX);
        }

        scroll.historyScroll.AddItem(activity);
        RefreshArrows();
    }

    /// <summary>
    /// The inverse of OnHistoryAdded: once history should no longer show, the switch button is
    /// hidden and the scroll is locked again before the item is removed.
    /// </summary>
    void OnHistoryRemoved(ActivityInterface activity)
    {
        if (!scroll.HasLockedScroll(HISTORY_SCROLL_INDEX) && !ActivityHistoryMgr.GetInstance().ShouldShowHistory())
        {
            changeScrollButton.Hide();
            scroll.AddLockedScroll(HISTORY_SCROLL_INDEX);
        }

        scroll.historyScroll.RemoveItem(activity);
        RefreshArrows();
    }

    /// <summary>
    /// The four autoplay controls differ: Play resumes counting from the current time, Pause keeps
    /// the time, Reset zeroes the time without changing counting, and Stop both pauses and zeroes.
    /// </summary>
    public void PlayAutoplay()
    {
        countTime = true;
    }

    public void PauseAutoplay()
    {
        countTime = false;
    }

    public void ResetAutoplay()
    {
        timePassed = 0;
    }

    public void StopAutoplay()
    {
        countTime = false;
        timePassed = 0;
    }

    /// <summary>
    /// Called from Update. Once timePassed reaches AUTOPLAY_TIME (about 300 frames at 60 fps with
    /// the default 5), the timer is stopped before the checks. A blocked launch (popup, unplayable
    /// item, fullscreen video) is therefore not retried until something calls PlayAutoplay again.
    /// </summary>
    void Autoplay()
    {
        if (countTime)
            timePassed += Time.deltaTime;

        if (timePassed >= AUTOPLAY_TIME)
        {
            StopAutoplay();

            if (!UIMgr.GetInstance().IsPopupVisible() && IsActivityPlayable(GetCurrentActivity()) && !kidsVideo.IsFullScreen())
            {
                RunActivity(autoplayed:true);
            }
        }
    }

    public override void RefreshUI()
    {
        scroll.RefreshUI();
    }

	protected override void SendEnterEvent()
	{
        Events.Home.SendLauncherEnter(Events.Value.KidsMode.ToString());
	}

    protected override void SetupEventContext()
    {
        Events.SetContextParam(Events.Context.Launcher, Events.Parameter.Source, Events.Value.Kids_Launcher);
        Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Source, Events.Value.Launcher);
        Events.SetContextParam(Events.Context.LKLive, Events.Parameter.Source, Events.Value.Launcher);
    }

    /// <summary>
    /// Acts only when an action is pending and the app is on the Home screen. OpenDeeplink is
    /// called before dispatch; each listed action consumes the deeplink, while an unlisted one is
    /// opened but left unconsumed.
    /// </summary>
    protected override void RunDeepLink()
    {
        string deeplinkAction = DeepLinkMgr.GetInstance().CurrentDeeplink.Action;
        AppScreen screen = AppController.GetInstance().appScreen;
        bool isCurrentScreenLauncher = screen == AppScreen.Home;

        if (deeplinkAction != null && isCurrentScreenLauncher)
        {
            DeepLinkMgr.GetInstance().OpenDeeplink();
            switch (deeplinkAction)
            {
                case "launch_activity":
                    DeeplinkActivity();
                    break;
                case "show_forparents":
                case "select_topic":
                    DeepLinkMgr.GetInstance().ConsumeDeeplink();
                    GoToEducatorsMode();//Go to launcher
                    break;
                case "paywall":
                    DeeplinkPaywall();
                    break;
                case "referral":
                    DeeplinkReferral();
                    break;
                case "offer":
                    DeeplinkOffer();
                    break;
            }
        }
    }

    /// <summary>
    /// The deeplink is consumed even when activity_id is missing or matches no activity.
    /// </summary>
    private void DeeplinkActivity()
    {
        string idActivity = DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("activity_id");
        if (idActivity != null)
        {
            ActivityInterface activity = AppController.GetInstance().GetActivity(idActivity);

            if (activity != null)
            {
                SelectActivity(activity);
            }
        }

        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    /// <summary>
    /// Without a product parameter no paywall is shown, but the deeplink is still consumed.
    /// </summary>
    private void DeeplinkPaywall()
    {
        string product = DeepLinkMgr.GetInstance().CurrentDeeplink.GetParam("product");
        if (product != null)
        {
            ShowPaywall("deeplink", false, productId: product);
        }

        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    private void DeeplinkReferral()
    {
        ShowReferral("deeplink");
        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    /// <summary>
    /// Opens the paywall, sends the feedback event, then moves the subscription controller to the
    /// Offer screen.
    /// </summary>
    private void DeeplinkOffer()
    {
        ShowPaywall("deeplink", false);
        Events.Subscription.SendFeedbackExpensiveEnter();
        SubscriptionController.GetInstance().GoTo(SubscriptionScreen.Name.Offer);
        DeepLinkMgr.GetInstance().ConsumeDeeplink();
    }

    void OnScrollDragStart()
    {
        StopAutoplay();
    }

    void OnScrollDragStop()
    {
        animations.OnScrollDragStop();
    }

    /// <summary>
    /// Raised when the scroll switches between activities and history. The switch counts as a user
    /// action; the current preview is torn down and the new scroll jumps to item 0.
    /// </summary>
    void OnScrollChanged(int scrollIndex)
    {
        StopAutoplay();

        if (scrollIndex == ACTIVITIES_SCROLL_INDEX)
        {
	        Events.History.SendHistoryExit();
            changeScrollButton.ChangeButtonState(ChangeScrollButtonController.ButtonState.Activities);
            m_activitiesMode = ActivitiesMode.Regular;
        }
        else if (scrollIndex == HISTORY_SCROLL_INDEX)
        {
            Events.History.SendHistoryEnter();
            changeScrollButton.ChangeButtonState(ChangeScrollButtonController.ButtonState.History);
            m_activitiesMode = ActivitiesMode.History;
        }

        m_actionFromUser = true;
        Events.SetContextParam(Events.Context.Activity, Events.Parameter.Source, Events.Value.Arrows);
        OnActivityChange(GetCurrentActivity());
        scroll.GoTo(0, false);
        RefreshArrows();
    }

    /// <summary>
    /// During the tutorial the video end is ignored and the activity is left running.
    /// </summary>
    void OnVideoEnd()
    {
        if (!TutorialMgr.GetInstance().IsTutorialRunning())
        {
            ExitPlayingActivity();
        }
    }

    /// <summary>
    /// Fades the preview canvases out over 0.2 s; OnActivitySelected fades them back in.
    /// </summary>
    void OnActivityChange(ActivityInterface activity)
    {
        view.DoMouthElementsFade(0f, .2f);
        // Exiting the playing video does not make the selection that follows an automatic one.
        bool actionFromUser = m_actionFromUser;
        ExitPlayingActivity();
        m_actionFromUser = actionFromUser;
        ChangePreviewMode(PreviewMode.NONE);
        kidsVideo.Stop();
        StopAutoplay();
        kidsVideo.SetAllowInput(false);
    }

    /// <summary>
    /// Preview logic runs only while no activity is launched. A playable activity that is not a raw
    /// video is downloaded if missing before its preview starts; an unplayable one stops the video
    /// and shows the premium overlay. Arrows, fade-in and the saved last activity are updated in
    /// every case.
    /// </summary>
    void OnActivitySelected(ActivityInterface activity)
    {
        bool isPlayable = IsActivityPlayable(activity);

        if (m_playlistFinished)
        {
            if (isPlayable)
            {
                if (!(activity is ActivityVideoRaw) && !activity.IsDownloaded())
                {
                    activity.Download();
                }

                RunPreview(activity);
            }
            else
            {
                kidsVideo.Stop();
                ChangePreviewMode(PreviewMode.PREMIUM);
            }
        }

        RefreshArrows();
        view.DoMouthElementsFade(1.0f, .2f);

        if (m_actionFromUser)
        {
            Events.Home.SendActivitySelect(activity.ID, activity.Type, activity._categoryManager.Name, activity._categoryManager._topicManager.ID, activity.Partner, !isPlayable);
        }

        AppController.GetInstance().SetLastActivity(activity);
    }

    /// <summary>
    /// Restores the launcher after an activity ends. A raw video goes to history only after
    /// MIN_VIDEO_PLAYTIME_TO_HISTORY seconds of accumulated play: with the default 10, 8 s is
    /// dropped and 12 s is kept. If the ended activity differs from the saved last activity, the
    /// scroll moves to it. A completed activity advances to the next one, animated only when it did
    /// not end in full screen.
    /// </summary>
    void OnExitPlaylist(ActivityInterface lastActivity, bool completed, bool lastActivityFullScreen)
    {
        m_playingActivity = null;
        m_lastActivityCompleted = completed;
        m_lastActivityFullScreen = lastActivityFullScreen;

        m_playlistFinished = true;
        m_actionFromUser = false;

        if (lastActivity != null && lastActivity is ActivityVideoRaw)
        {
            float timePlayed = kidsVideo.GetAccumulatedPlayTime();

            if (timePlayed >= MIN_VIDEO_PLAYTIME_TO_HISTORY)
            {
                ActivityHistoryMgr.GetInstance().Add(lastActivity);
            }

            kidsVideo.ExitFullScreen(.25f);

			if (!m_isDestroying) {
				MinigameTestMgr.GetInstance ().TryCreate (lastActivity);
			}
        }

        // At the end of the list there is no next item to preview, so the preview is cleared and
        // full screen is left immediately.
        if (IsLastActivitySelected())
        {
            ChangePreviewMode(PreviewMode.NONE);
            kidsVideo.ExitFullScreen(0f);
        }

        if (lastActivity != null && lastActivity.ID != AppController.GetInstance().GetLastActivity().ID)
        {
            scroll.GoTo(lastActivity, false);
            StopAutoplay();
        }

        if (m_lastActivityCompleted)
        {
            SelectNextActivity(false, !lastActivityFullScreen);
        }
    }

    /// <summary>
    /// Going offline prunes the scroll to downloaded items and stops the countdown.
    /// </summary>
    void OnEnterOffline()
    {
        if (OfflinePopupController.ShouldShow())
        {
            OfflinePopupController.Open();
        }

        scroll.RemoveNotDownloadedActivities();
        StopAutoplay();
    }

    void OnEnterOnline()
    {
        scroll.RestoreAllActivities();
    }

    void OnPopupOpen(UIPopupName popup)
    {
        StopAutoplay();
        if (kidsVideo.IsVisible())
        {
            kidsVideo.Pause();
        }
    }

    /// <summary>
    /// Popups can stack, so autoplay and the preview video resume only when the last one closes,
    /// while OnPopupOpen pauses them on every open.
    /// </summary>
    void OnPopupClose(UIPopupName popup, bool isLastPopup)
    {
        if (isLastPopup)
        {
            PlayAutoplay();
            if (kidsVideo.IsVisible())
            {
                kidsVideo.Play(fromInput: true);
            }
        }
    }

    /// <summary>
    /// Reselects the current activity so OnActivitySelected checks playability again and the
    /// premium overlay can give way to a real preview.
    /// </summary>
    void OnSubscriptionBuySuccessful()
    {
        SelectActivity(GetCurrentActivity());
    }

    void RefreshArrows()
    {
        // Both arrows are enabled first, then at most one is disabled. On history the arrow
        // directions are mirrored.
        leftArrow.interactable = true;
        rightArrow.interactable = true;

        // A one-item scroll is both first and last. Only this branch runs then, so just one arrow
        // is disabled: the left one on activities.
        if(scroll.IsFirstSelected())
        {
            if (scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX)
            {
                rightArrow.interactable = false;
            }
            else
            {
                leftArrow.interactable = false;
            }
        }
        else if(scroll.IsLastSelected())
        {
            if (scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX)
            {
                leftArrow.interactable = false;
            }
            else
            {
                rightArrow.interactable = false;
            }
        }
    }

    bool IsFirstActivitySelected()
    {
        return scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX ? scroll.IsLastSelected() : scroll.IsFirstSelected();
    }

    bool IsLastActivitySelected()
    {
        return scroll.GetCurrentIndex() == HISTORY_SCROLL_INDEX ? scroll.IsFirstSelected() : scroll.IsLastSelected();
    }

    /// <summary>
    /// All three overlays are hidden first so at most one is visible. Each Show advances that
    /// overlay to its next content variant, so repeated VIDEO previews rotate through its entries.
    /// NONE leaves the preview player's visibility as it was, and titles come from the current
    /// scroll selection.
    /// </summary>
    void ChangePreviewMode(PreviewMode mode)
    {
        videoMode.Hide();
        interactableMode.Hide();
        premiumMode.Hide();

        switch (mode)
        {
            case PreviewMode.NONE:
                break;

            case PreviewMode.VIDEO:
                kidsVideo.Show();
                videoMode.Show();
                videoMode.SetTitle(GetCurrentActivity());
                break;

            case PreviewMode.INTERACTABLE:
                kidsVideo.Show();
                interactableMode.Show();
                interactableMode.SetTitle(GetCurrentActivity());
                break;

            case PreviewMode.PREMIUM:
                kidsVideo.Hide();
                premiumMode.Show();
                break;
        }

        m_previewMode = mode;
    }

    public ActivitiesMode GetActivitiesMode()
    {
        return m_activitiesMode;
    }

    /// <summary>
    /// The subscription analytics context is reset and filled even when the screen is not shown;
    /// PayMain opens only online and for a user who is not Subscribed.
    /// </summary>
    private void ShowPaywall(string feature, bool parentalControl = false, string productId = null)
    {
		Events.ResetContextParams(Events.Context.Subscription);
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "launcher");
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, feature);
        
        // Abrimos opciones de compra
        if (NetworkMgr.GetInstance().HasInternetConnection() && !RalrezoManager.GetInstance().user.Subscribed)
        {
            SubscriptionController.GetInstance().Show(parentalControl, SubscriptionScreen.Name.PayMain, productId);
        }
    }

    public enum ActivitiesMode
    {
        Regular,
        History
    }

    private enum PreviewMode
    {
        NONE,
        VIDEO,
        INTERACTABLE,
        PREMIUM
    }

    /// <summary>
    /// One overlay with several visual variants that it cycles through; content must hold at least
    /// one entry. With three entries, successive Show calls use 0, 1, 2, then 0 again, and a Hide
    /// before the first Show acts on entry 0.
    /// </summary>
    [Serializable]
    public struct PreviewModeContent
    {
        public Content[] content;

        bool show;

        int m_index;
        int m_nextIndex;

        /// <summary>
        /// Hides the shown variant first so only one is active, then activates the next one and
        /// advances m_nextIndex modulo the array length.
        /// </summary>
        public void Show()
        {
            if (show)
                Hide();

            m_index = m_nextIndex;
            content[m_index].background.SetActive(true);
            content[m_index].foreground.SetActive(true);

            show = true;
            m_nextIndex = (m_index + 1) % content.Length;
        }

        public void Hide()
        {
            content[m_index].background.SetActive(false);
            content[m_index].foreground.SetActive(false);

            show = false;
        }

        /// <summary>
        /// Builds "Topic - Name" from the localized topic key and the activity's display name;
        /// variants without a title Text are skipped.
        /// </summary>
        public void SetTitle(ActivityInterface activity)
        {
            string title = string.Format("{0} - {1}", Localization.GetText(activity._categoryManager._topicManager.KeyTranslate), activity.DisplayName);

            if (content[m_index].title != null)
                content[m_index].title.text = title;
        }

        [Serializable]
        public struct Content
        {
            public GameObject background;
            public GameObject foreground;
            public Text title;
        }
    }
}
