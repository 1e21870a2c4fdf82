// Stand-in for the engine's scenes and prefabs: each layout builds the object tree that the code
// expects, with the serialized fields wired as the editor would, under the name the code loads it by.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static partial class Layouts
{
    internal static Func<GameObject> Get(string name)
    {
        switch (name)
        {
            case "Main": return Main;
            case "Interface/Subscription/Subscription": return Subscription;
            case "UI/WaitScreen": return WaitScreenPopup;
            case "UI/OfflineMode": return OfflineMode;
            case "UI/ParentalControl": return Gate;
            case "UI/Teaser": return Teaser;
            case "UI/UI - New Content": return NewContent;
            case "MinigameTest/PuzzleTest": return Puzzle;
            case "UI/KidsMode": return KidsMode;
            case "UI/OfflinePopup": return () => Popup<OfflinePopupController>("OfflinePopup", UIPopupName.OfflinePopup);
            case "UI/RateUsReward": return () => Popup<RateUsRewardController>("RateUsReward", UIPopupName.RateUsReward);
            case "UI/Referral": return () => Popup<ReferralController>("Referral", UIPopupName.Referral);
            default: return null;
        }
    }

    static GameObject Node(string name, Component parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Component parent) where T : Component => Node(name, parent).AddComponent<T>();

    static Text AddText(string name, Component parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button AddButton(string name, Component parent, Object target, string method, params object[] args)
    {
        var button = Add<Button>(name, parent);
        button.onClick.AddPersistentListener(target, method, args);
        return button;
    }

    static GameObject Main()
    {
        var app = Node("AppController");
        app.AddComponent<AppController>();
        app.AddComponent<NetworkMgr>();
        app.AddComponent<DownloaderMgr>();
        Node("EventSystem").AddComponent<EventSystem>();
        Node("Main Camera").AddComponent<Camera>();
        return app;
    }

    static GameObject WaitScreenPopup()
    {
        var go = Node("WaitScreen", null, false);
        go.AddComponent<Canvas>();
        go.AddComponent<WaitScreen>();
        return go;
    }

    static GameObject OfflineMode()
    {
        var go = Node("OfflineMode", null, false);
        AddButton("OfflineModeClose", go.transform, go.AddComponent<OfflineModeController>(), nameof(OfflineModeController.Close));
        return go;
    }

    static GameObject Gate()
    {
        var go = Node("ParentalControl");
        var gate = go.AddComponent<ParentalControl>();
        gate.question = AddText("Question", go.transform);
        gate.answers = new Text[3];
        for (int i = 0; i < 3; i++)
            gate.answers[i] = AddButton("Answer" + i, go.transform, gate, nameof(ParentalControl.OnAnswer), i).gameObject.AddComponent<Text>();
        return go;
    }

    static GameObject Teaser()
    {
        var go = Node("Teaser");
        var actions = go.AddComponent<TeaserActions>();
        actions._mgr = go.AddComponent<TeaserMgr>();
        AddButton("TeaserSubscribe", go.transform, actions, nameof(TeaserActions.OnButtonPressed));
        AddButton("TeaserBack", go.transform, actions, nameof(TeaserActions.OnBackPressed));
        return go;
    }

    static GameObject Puzzle()
    {
        var root = Node("PuzzleTest");
        root.AddComponent<Canvas>();
        var quiz = root.AddComponent<PuzzleTest>();
        quiz.mainCanvasGroup = root.AddComponent<CanvasGroup>();
        quiz.pieces = new PuzzleTest.Piece[4];
        for (int i = 0; i < 4; i++)
        {
            var piece = Node("Piece" + i, root.transform);
            quiz.pieces[i] = new PuzzleTest.Piece { image = piece.AddComponent<Image>(), canvasGroup = piece.AddComponent<CanvasGroup>(), button = piece.AddComponent<Button>() };
        }
        quiz.correctParticles = Node("CorrectParticles");
        quiz.animationController = Add<FTRuntime.SwfClipController>("Character", quiz);
        return root;
    }

    static GameObject Subscription()
    {
        var root = Node("Subscription");
        var controller = root.AddComponent<SubscriptionController>();
        controller.components = root.AddComponent<SubscriptionComponents>();
        controller.components.canvas = root.AddComponent<Canvas>();
        controller.payment = root.AddComponent<SubscriptionPayment>();

        var payMain = AddScreen(controller, SubscriptionScreen.Name.PayMain);
        AddText("Price", payMain).gameObject.AddComponent<SubscriptionLocalization>().labelID = "price";
        AddText("Terms", payMain).gameObject.AddComponent<SubscriptionLocalization>().labelID = "terms2";
        AddButton("Buy", payMain, controller, nameof(SubscriptionController.Buy));
        AddButton("Close", payMain, controller, nameof(SubscriptionController.Hide))
            .onClick.AddPersistentListener(controller, nameof(SubscriptionController.CallOnFinishCancel));
        payMain.vodafoneButton = AddButton("Carrier", payMain, controller, nameof(SubscriptionController.GoTo), SubscriptionScreen.Name.Vodafone).gameObject;

        var carrier = AddScreen(controller, SubscriptionScreen.Name.Vodafone);
        var vodafone = carrier.gameObject.AddComponent<VodafoneSubscriptionController>();
        var parts = vodafone.components = carrier.gameObject.AddComponent<VodafoneSubscriptionComponents>();
        parts.prices = new Text[3];
        parts.time_totals = new Text[3];
        parts.buttonTexts = new Text[3];
        parts.trials = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            parts.prices[i] = AddText("VodafonePrice" + i, carrier);
            parts.time_totals[i] = AddText("VodafoneTotal" + i, carrier);
            parts.trials[i] = Add<Image>("VodafoneTrial" + i, carrier);
            parts.buttonTexts[i] = AddButton("VodafoneBuy" + i, carrier, vodafone, nameof(VodafoneSubscriptionController.BuyProduct), i).gameObject.AddComponent<Text>();
        }
        AddButton("VodafoneClose", carrier, controller, nameof(SubscriptionController.Hide));

        var offer = AddScreen(controller, SubscriptionScreen.Name.Offer);
        AddText("OldPrice", offer).gameObject.AddComponent<SubscriptionOfferLocalization>().labelID = "oldPrice";
        AddText("NewPrice", offer).gameObject.AddComponent<SubscriptionOfferLocalization>().labelID = "newPrice";
        AddText("OfferTerms", offer).gameObject.AddComponent<SubscriptionOfferLocalization>().labelID = "terms2";
        AddButton("BuyOffer", offer, controller.payment, nameof(SubscriptionPayment.SetOfferForBuy))
            .onClick.AddPersistentListener(controller, nameof(SubscriptionController.Buy));

        var welcome = AddScreen(controller, SubscriptionScreen.Name.Welcome);
        controller.share = welcome.gameObject.AddComponent<SubscriptionShare>();
        AddButton("Share", welcome, controller.share, nameof(SubscriptionShare.OnShare));
        controller.share.laterText = AddButton("Later", welcome, controller.share, nameof(SubscriptionShare.OnShareLater)).gameObject.AddComponent<Text>();
        controller.share.laterText.text = "Later";

        AddButton("WelcomeContinue", AddScreen(controller, SubscriptionScreen.Name.EID243_Welcome), controller, nameof(SubscriptionController.Hide));

        var error = AddScreen(controller, SubscriptionScreen.Name.Error);
        AddButton("ErrorBack", error, controller, nameof(SubscriptionController.GoTo), SubscriptionScreen.Name.PayMain);
        AddButton("ErrorClose", error, controller, nameof(SubscriptionController.Hide));

        AddButton("ThanksContinue", AddScreen(controller, SubscriptionScreen.Name.Thanks), controller, nameof(SubscriptionController.CallOnFinishSubscription));
        return root;
    }

    static SubscriptionScreen AddScreen(SubscriptionController controller, SubscriptionScreen.Name name)
    {
        var screen = Add<SubscriptionScreen>(name.ToString(), controller);
        screen.screenName = name;
        controller.screens.Add(screen);
        return screen;
    }
}
