// Stand-in for the kids home's prefab "UI/KidsMode" and for the prefabs of the popups it opens.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Preview = KidsModeController.PreviewModeContent;

static partial class Layouts
{
    static GameObject KidsMode()
    {
        var root = Node("KidsMode");
        var home = root.AddComponent<KidsModeController>();
        var actions = home.actions = root.AddComponent<KidsModeActions>();
        actions.controller = home;
        home.controls = Node("Controls", root.transform);
        home.selectImage = Node("SelectImage", root.transform);
        home.animations = root.AddComponent<KidsModeAnimations>();
        home.animations.selectImage = home.selectImage.transform;
        home.leftArrow = AddButton("LeftArrow", root.transform, actions, nameof(KidsModeActions.OnLeftArrowPressed));
        home.rightArrow = AddButton("RightArrow", root.transform, actions, nameof(KidsModeActions.OnRightArrowPressed));
        AddButton("Parents", root.transform, actions, nameof(KidsModeActions.OnParentsPressed));
        var change = home.changeScrollButton = AddButton("HistorySwitch", root.transform, actions, nameof(KidsModeActions.OnHistoryPressed)).gameObject.AddComponent<ChangeScrollButtonController>();
        change.historyIcon = Node("HistoryIcon", change);
        change.activitiesIcon = Node("ActivitiesIcon", change, false);

        home.scroll = Add<KidsModeScroll>("Scroll", root.transform);
        var item = Node("Item");
        item.AddComponent<Image>();
        Node("Lock", item.transform);
        home.scroll.scrolls = new[] { Add<ItemScroll>("HistoryScroll", home.scroll), Add<ItemScroll>("ActivitiesScroll", home.scroll) };
        foreach (var scroll in home.scroll.scrolls) scroll.itemPrefab = item.AddComponent<LazyloadingComponent>();

        var view = home.view = root.AddComponent<KidsModeView>();
        view.canvasSmallScreen = Add<CanvasGroup>("SmallScreen", root.transform);
        view.previewCanvasBackground = Add<CanvasGroup>("PreviewBackground", root.transform);
        view.previewCanvasForeground = Add<CanvasGroup>("PreviewForeground", root.transform);
        home.kidsVideo = Add<KidsVideoController>("Video", view.canvasSmallScreen);
        home.kidsVideo.player = home.kidsVideo.gameObject.AddComponent<VideoPlayer>();
        home.kidsVideo.screen = AddButton("VideoScreen", home.kidsVideo, home.kidsVideo, nameof(KidsVideoController.ToggleScreenMode));
        home.videoMode = AddPreview("Video", view, actions, false);
        home.interactableMode = AddPreview("Game", view, actions, false);
        home.premiumMode = AddPreview("Premium", view, actions, true);

        home.tutorial = Add<KidsModeTutorial>("Tutorial", root.transform);
        home.tutorial.controller = home;
        home.tutorial.skipButton = AddButton("TutorialSkip", home.tutorial, home.tutorial, nameof(KidsModeTutorial.ON_CLICK_SKIP));
        return root;
    }

    /// <summary>A preview with Play and its title, or for a locked item the Premium button.</summary>
    static Preview AddPreview(string name, KidsModeView view, KidsModeActions actions, bool premium)
    {
        var content = new Preview.Content { background = Node(name + "Background", view.previewCanvasBackground, false), foreground = Node(name + "Foreground", view.previewCanvasForeground, false) };
        if (!premium) content.title = AddText(name + "Title", content.foreground.transform);
        AddButton(premium ? "Premium" : "Play", content.foreground.transform, actions, premium ? nameof(KidsModeActions.OnPremiumPressed) : nameof(KidsModeActions.OnPlayPressed));
        return new Preview { content = new[] { content } };
    }

    static GameObject Popup<T>(string name, UIPopupName popupName) where T : PopupController
    {
        var go = Node(name);
        var popup = go.AddComponent<T>();
        popup.popupName = popupName;
        AddButton(name + "Close", go.transform, popup, nameof(PopupController.Close));
        return go;
    }
}
