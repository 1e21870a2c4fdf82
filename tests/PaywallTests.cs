/*
 * Tests the subscription paywall: which product it preselects, how prices and terms read, and
 * where a purchase, failure, offer, share or offline check leads. Purchases go through the
 * RalrezoIAP store, whose next outcome a test can set; when no outcome is set, the tests expect
 * the purchase to end Cancelled. The Show helper opens a screen and steps one frame so its texts
 * are filled before the asserts. Several tests restart the app partway through to change the
 * startup flags set in the before hook.
 */
using System.Text.Json.Nodes;
using UnityEngine;
using Object = UnityEngine.Object;
using static RalrezoIAP;
using Name = SubscriptionScreen.Name;

public class PaywallTests
{
    static SubscriptionController Paywall => SubscriptionController.GetInstance();
    /// <summary>
    /// Internal id of the product that the next Buy will purchase.
    /// </summary>
    static string ProductToBuy => Paywall.payment.GetProductToBuy().InternalID;

    static void Show(bool gate = false, Name screen = Name.PayMain, string product = null)
    {
        Paywall.Show(gate, screen, product);
        Host.Run(0.1f);
    }

    [Fact]
    public void ShowPicksTheProductInOrderAndPricesItByTheMonth()
    {
        App.Start();
        Show();
        // The default is year: 59.99 / 12 = 4.999, shown as 4.99.
        Assert.Equal("year", ProductToBuy);
        Assert.Equal("€4.99 a month", App.Text("Price"));
        Assert.Equal("59.99 € a year, billed through Google Play.", App.Text("Terms"));
        Paywall.Hide();
        Assert.False(Paywall.components.canvas.enabled);
        Assert.False(UIMgr.GetInstance().IsPopupVisible());
        // The invitation flag picks year_invitation, adding an ad-group code gives year_adgroup,
        // and an explicit product overrides both.
        App.Start(before: () => RalrezoAPI.fromInvitation = true);
        Show();
        Assert.Equal("year_invitation", ProductToBuy);
        App.Start(before: () => { RalrezoAPI.fromInvitation = true; RalrezoAPI.adGroupCode = "ag_summer"; });
        Show();
        Assert.Equal("year_adgroup", ProductToBuy);
        Show(product: "month");
        Assert.Equal("month", ProductToBuy);
    }

    [Fact]
    public void TermsFallBackToTheGeneralTextAndUnknownIdsChangeNothing()
    {
        App.Start();
        // An unknown id leaves the default; the month product's terms use the general text.
        Show(product: "unknown");
        Assert.Equal("year", ProductToBuy);
        Show(product: "month");
        Assert.Equal("9.99 € billed every month.", App.Text("Terms"));
        // An unknown id keeps month selected, and a missing localization key comes back as itself.
        Paywall.payment.SetProductToBuy("unknown");
        Assert.Equal("month", ProductToBuy);
        Assert.Null(GetInstance().GetDefaultPlatformStoreProduct("unknown"));
        Assert.Equal("no.such.key", Localization.GetText("no.such.key"));
    }

    [Fact]
    public void MonthPriceKeepsTwoDecimalsWithoutRounding()
    {
        App.Start();
        // Cuts to two decimals without rounding: 59.99 / 12 gives 4.99, and 9.9 keeps a trailing
        // zero. A whole 10 shows no decimals, and the decimal mark follows the current culture,
        // which is restored afterwards.
        string Month(double price, int months) => Paywall.payment.GetMonthPrice(new StoreProduct { priceAmount = price, Months = months });
        Assert.Equal("4.99", Month(59.99, 12));
        Assert.Equal("9.90", Month(9.9, 1));
        Assert.Equal("10", Month(10, 1));
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
        try { Assert.Equal("4,99", Month(59.99, 12)); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void BuyingBehindTheGateSubscribesOnlyWithTheRightAnswer()
    {
        App.Start();
        Show();
        // Reopened with the gate, Buy must first pass it, and a wrong answer starts no purchase.
        Show(gate: true);
        App.Click("Buy");
        App.Gate(false);
        Assert.False(App.Logged("Store: the purchase"));
        GetInstance().SetNextPurchaseOutcome(PurchaseStatus.Success);
        App.Click("Buy");
        App.Gate(true);
        Host.Run(0.1f);
        Assert.True(RalrezoManager.GetInstance().user.Subscribed);
        Assert.True(App.Find("Welcome").activeSelf);
        Assert.Single(App.Log, l => l.Contains("Analytics subscription_purchase_ok"));
    }

    [Fact]
    public void FailuresGoToTheWelcomeOfEID243OrTheListenerOrTheErrorScreen()
    {
        // Under EID243 a cancelled buy lands on that experiment's welcome screen.
        App.Start(config => config["experiments"] = new JsonArray("EID243"));
        Show();
        App.Click("Buy");
        Assert.True(App.Find("EID243_Welcome").activeSelf);
        GetInstance().SetNextPurchaseOutcome(PurchaseStatus.Failed, ErrorResult.PaymentDeclined);
        // A declined failure with no listener shows the error screen, whose back button returns to
        // the main screen.
        Show();
        App.Click("Buy");
        Assert.True(App.Find("Error").activeSelf);
        App.Click("ErrorBack");
        Assert.True(App.Find("PayMain").activeSelf);
        ErrorResult? failure = null;
        // With an OnBuyFailed listener attached, the failure goes to it instead. The static event
        // is cleared by the next App.Start.
        SubscriptionController.OnBuyFailed += error => failure = error;
        GetInstance().SetNextPurchaseOutcome(PurchaseStatus.Failed, ErrorResult.PaymentDeclined);
        App.Click("Buy");
        Assert.Equal(ErrorResult.PaymentDeclined, failure);
    }

    [Fact]
    public void TheOfferShowsOldAndNewPricesAndBuysTheOffer()
    {
        App.Start();
        Show(screen: Name.Offer);
        Assert.True(Paywall.payment.HaveOffer());
        Assert.Equal("€4.99 a month", App.Text("OldPrice"));
        // 39.99 / 12 = 3.3325, shown as 3.33.
        Assert.Equal("€3.33 a month", App.Text("NewPrice"));
        Assert.Equal("39.99 € for the first year, then the usual price.", App.Text("OfferTerms"));
        App.Click("BuyOffer");
        // Buying the offer uses it up even when cancelled, and the onboarding call then picks
        // month.
        Assert.True(App.Logged("Store: the purchase of year_offer ended Cancelled"));
        Assert.False(Paywall.payment.HaveOffer());
        Paywall.payment.SetOnboardingProductToBuy();
        Assert.Equal("month", ProductToBuy);
        App.Start();
        // With month preselected, the offer screen buys month.
        Show(screen: Name.Offer, product: "month");
        App.Click("BuyOffer");
        Assert.True(App.Logged("Store: the purchase of month ended Cancelled"));
    }

    [Fact]
    public void TheOfferLinkOffersInvitedAndAdGroupUsersTheirOwnOffer()
    {
        foreach (string product in new[] { "year_invitation", "year_adgroup" })
        {
            App.Start(before: () =>
            {
                RalrezoAPI.fromInvitation = true;
                RalrezoAPI.adGroupCode = product == "year_adgroup" ? "ag_summer" : "";
                // The offer link is set before the start, so the offer opens on launch. A raw
                // "product." key would mean an untranslated text, since a missing key comes back
                // as itself.
                Application.absoluteURL = "app://offer";
            });
            Assert.DoesNotContain("product.", App.Text("NewPrice") + App.Text("OfferTerms"));
            App.Click("BuyOffer");
            Assert.True(App.Logged("Store: the purchase of " + product + "_offer ended Cancelled"));
        }
    }

    [Fact]
    public void WithoutAnOnboardingProductTheOriginalIsBought()
    {
        // Without the onBoarding feature, the onboarding call falls back to year after the offer
        // was set.
        App.Start(config => config["features"].AsObject().Remove("onBoarding"));
        Show();
        Paywall.payment.SetOfferForBuy();
        Paywall.payment.SetOnboardingProductToBuy();
        Assert.Equal("year", ProductToBuy);
    }

    [Fact]
    public void SharingAfterSubscribingSendsTheUsersLinkAndFinishes()
    {
        App.Start();
        bool finished = false;
        SubscriptionController.OnFinishSuccessful += () => finished = true;
        GetInstance().SetNextPurchaseOutcome(PurchaseStatus.Success);
        Show();
        App.Click("Buy");
        Host.Run(0.1f);
        App.Click("Share");
        // The share text carries the user's id. Later reads Continue after sharing, and pressing
        // it fires OnFinishSuccessful and hides the paywall.
        Assert.True(App.Logged("Share sheet: Learn English with me! https://program.example/invite?user=" + RalrezoManager.GetInstance().user.id));
        Assert.Equal("Continue", App.Text("Later"));
        App.Click("Later");
        Assert.True(App.Logged("Analytics share_exit {shared=yes}"));
        Assert.True(finished);
        Assert.False(Paywall.components.canvas.enabled);
    }

    [Fact]
    public void AnOfflineProductRefreshShowsOfflineModeAndHidesThePaywall()
    {
        App.Start();
        Application.internetReachability = NetworkReachability.NotReachable;
        // The offline check shows the offline screen in place of the paywall.
        Show();
        Assert.True(App.Find("OfflineMode").activeSelf);
        Assert.False(Paywall.components.canvas.enabled);
        Assert.False(NetworkMgr.GetInstance().HasInternetConnection());
        App.Click("OfflineModeClose");
        Assert.Null(GameObject.Find("OfflineMode"));
    }

    [Fact]
    public void TheTeaserOpensThePaywallBehindTheGateAndGoesBack()
    {
        App.Start();
        // The teaser is spawned by hand. Its subscribe button opens the paywall behind the gate,
        // and its back button removes the teaser, leaving no popup.
        Object.Instantiate(Resources.Load<GameObject>("UI/Teaser"));
        App.Click("TeaserSubscribe");
        App.Gate(true);
        Host.Run(0.1f);
        Assert.True(Paywall.components.canvas.enabled);
        Assert.Equal(UIPopupName.Premium, UIMgr.GetInstance().CurrentPopup);
        Paywall.Hide();
        App.Click("TeaserBack");
        Host.Run(0.1f);
        Assert.Null(GameObject.Find("Teaser"));
        Assert.False(UIMgr.GetInstance().IsPopupVisible());
    }
}
