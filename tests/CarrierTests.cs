/*
 * Checks the carrier purchase path from start to end. Each test restarts the app on the carrier
 * platform and presses a carrier buy button. It then drives the embedded UniWebView by loading
 * URLs: the pay, success and fail paths, or the GoBack scheme, decide the outcome. After each step
 * the helpers advance the host a tenth of a second so the scene reacts before the asserts. The
 * paywall and its web view are read through properties on every use, because each App.Start
 * replaces every instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarrierTests
{
    static SubscriptionController Paywall => SubscriptionController.GetInstance();
    /// <summary>
    /// Null whenever no page is open; the tests use this to tell whether a buy opened or closed the
    /// web view.
    /// </summary>
    static UniWebView View => Paywall.GetComponent<UniWebView>();

    /// <summary>
    /// The hook ignores the JSON node and sets the platform field instead. App.Start calls it after
    /// the scene load and before the first host frame, so the paywall is built for the carrier.
    /// </summary>
    static void StartOnVodafone() => App.Start(config => Config.platform = Config.Platform.Vodafone);

    static void Buy(int option)
    {
        App.Click("VodafoneBuy" + option);
        Host.Run(0.1f);
    }

    static void Navigate(string url)
    {
        View.Load(url);
        Host.Run(0.1f);
    }

    [Fact]
    public void OnTheCarrierPlatformTheCreatedPaywallShowsEachOptionWithItsTrial()
    {
        StartOnVodafone();
        Assert.NotNull(GameObject.Find("Vodafone"));
        // Totals are per month: 47.88 / 12 = 3.99 and 13.47 / 3 = 4.49.
        Assert.Equal(new[] { "4.99€", "47.88€", "13.47€" }, new[] { 0, 1, 2 }.Select(i => App.Text("VodafonePrice" + i)));
        Assert.Equal(new[] { "4.99€ a month", "3.99€ a month", "4.49€ a month" }, new[] { 0, 1, 2 }.Select(i => App.Text("VodafoneTotal" + i)));
        Assert.True(App.Find("VodafoneTrial0").GetComponent<Image>().enabled);
        Assert.Equal("Try it free for a month", App.Text("VodafoneBuy0"));
    }

    [Fact]
    public void AUserWhoEnjoyedTheTrialSeesAndBuysTheFallbackBehindTheGate()
    {
        // Set in the before hook so the flag holds when the scene starts; the fallback then drops
        // the trial badge and the trial text.
        App.Start(before: () => RalrezoAPI.trialEnjoyed = true);
        Paywall.Show(true);
        Host.Run(0.1f);
        App.Click("Carrier");
        Host.Run(0.1f);
        Assert.False(App.Find("VodafoneTrial0").GetComponent<Image>().enabled);
        Assert.Equal("Subscribe", App.Text("VodafoneBuy0"));
        Buy(0);
        // Pressing buy here only opens the parental gate; no page loads until the gate is
        // answered.
        Assert.Null(View);
        App.Gate(true);
        Host.Run(0.1f);
        Assert.Contains("UniWebView loaded http://localhost:8080/carrier/pay?product=vf.month", App.Log);
        // Input stays off while the payment page is open.
        Assert.False(EventSystem.current.enabled);
    }

    [Fact]
    public void ThePageReachingTheSuccessUrlSubscribesAndThanks()
    {
        StartOnVodafone();
        Buy(1);
        Navigate("http://localhost:8080/carrier/pay/next");
        Assert.NotNull(View);
        Navigate("http://localhost:8080/carrier/success?order=7");
        var user = RalrezoManager.GetInstance().user;
        Assert.True(user.Subscribed && user.FromVodafone);
        // The logged revenue is the full 47.88 of option 1, even though its product is a trial.
        Assert.True(App.Logged("Analytics vodafone_purchase_ok {product=vf.year.trial, revenue=47.88, currency=EUR}"));
        App.Click("ThanksContinue");
        Assert.False(Paywall.components.canvas.enabled);
    }

    [Fact]
    public void FailingClosingOrGoingBackEndsWithoutBuyingAndGivesInputBack()
    {
        StartOnVodafone();
        Buy(0);
        Navigate("http://localhost:8080/carrier/fail?status=card%20declined");
        Assert.True(App.Logged("Buy was not successful: card declined"));
        Assert.True(EventSystem.current.enabled);
        Buy(0);
        // Closing the view by hand also counts as a failed buy, with its own message.
        View.Close();
        Host.Run(0.1f);
        Assert.True(App.Logged("Buy was not successful: Close the webview"));
        Assert.Null(View);
        Buy(0);
        // The GoBack scheme closes the page too, and none of the three exits subscribes the user.
        Navigate("uniwebview://GoBack");
        Assert.Null(View);
        Assert.True(EventSystem.current.enabled);
        Assert.False(RalrezoManager.GetInstance().user.Subscribed);
    }

    [Fact]
    public void AServerErrorOpensNoPage()
    {
        StartOnVodafone();
        // With no network the carrier request fails before any page exists.
        Application.internetReachability = NetworkReachability.NotReachable;
        Buy(0);
        Assert.True(App.Logged("Vodafone: The request to vodafone failed"));
        Assert.Null(View);
    }

    [Fact]
    public void TheCarrierButtonNeedsTheFeatureEnabledForGoogle()
    {
        // Three starts: the feature off for Google hides the button, a missing feature entry makes
        // the check false, and the shipped config shows the button.
        App.Start(config => config["features"]["vodafone"]["enabledGoogle"] = false);
        Paywall.Show(false);
        Host.Run(0.1f);
        Assert.Null(GameObject.Find("Carrier"));
        App.Start(config => config["features"].AsObject().Remove("vodafone"));
        Assert.False(VodafoneSubscriptionController.EnableVodafoneButton());
        App.Start();
        Paywall.Show(false);
        Assert.True(App.Find("Carrier").activeSelf);
    }

    [Fact]
    public void UrlQueriesAreSplitAndDecoded()
    {
        // The fragment is dropped along with the query, and %20 decodes to a space; a URL without
        // a query gives an empty dictionary.
        string url = "http://h/carrier/fail?status=no%20funds&code=5#top";
        Assert.Equal("http://h/carrier/fail", URLHelper.RemoveQueryFromURL(url));
        Assert.Equal(new Dictionary<string, string> { ["status"] = "no funds", ["code"] = "5" }, URLHelper.QueryFromURLToDict(url));
        Assert.Empty(URLHelper.QueryFromURLToDict("http://h/carrier/success"));
    }
}
