/*
 * Runs a single paywall that survives scene loads. Create replaces any earlier instance with a
 * fresh copy of the prefab, links its payment and share parts, hooks the store's product-refresh
 * event and starts a price refresh. Show arms the purchase-result listener, prepares the product
 * through payment.Setup, moves to a screen and enables the canvas, and Hide reverses those steps.
 * Buy passes through an optional parental gate to RalrezoIAP, and OnBuyTry uses the result to pick
 * the next screen or hand the error to a static listener. Localization components register here so
 * their labels can be redrawn when prices or the product change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Monetization;
using Fabric.Crashlytics;
using Belsadex.Lingokids.Analytics;

public class SubscriptionController : MonoBehaviour 
{
    [Header("Scripts")]
    public SubscriptionComponents components;
    public SubscriptionPayment payment;
    public SubscriptionShare share;

    /// <summary>
    /// SetupScreens gives each listed screen this controller and deactivates it, so nothing is
    /// visible until GoTo shows one.
    /// </summary>
    public List<SubscriptionScreen> screens = new List<SubscriptionScreen>();
    /// <summary>
    /// GoTo and GetScreen look screens up here; this class only reads it, so a name with no entry
    /// makes GoTo show nothing.
    /// </summary>
    public Dictionary<SubscriptionScreen.Name, SubscriptionScreen> screensDict = new Dictionary<SubscriptionScreen.Name, SubscriptionScreen>();

    public delegate void OnHideDelegate();
    public delegate void OnShowDelegate();

    public event OnShowDelegate OnShow;
    public event OnHideDelegate OnHide;

    /// <summary>
    /// These events are static, so subscribers stay attached across Create calls; Destroy raises
    /// OnDestroy before the instance is torn down.
    /// </summary>
    public static event Action OnFinishCancel;
    public static event Action OnFinishSuccessful;
    public static event Action OnDestroy;
    public static event Action<RalrezoIAP.ErrorResult> OnBuyFailed;

    static SubscriptionController m_instance;

    SubscriptionScreen m_previousScreen;
    SubscriptionScreen m_actualScreen;
    /// <summary>
    /// Product id from the last Show, kept so each later price refresh rebuilds the payment choice
    /// with the same forced product.
    /// </summary>
    string m_productId;

    /// <summary>
    /// Filled by the localization components in their Start and emptied in their OnDestroy; the
    /// Refresh methods below redraw every entry.
    /// </summary>
    List<SubscriptionLocalization> m_productLocalizationComponents;
    List<SubscriptionOfferLocalization> m_offerLocalizationComponents;

    public bool showParentalControl = false;

    public static SubscriptionController GetInstance()
    {
        return m_instance;
    }

    public static void Create()
    {
        // Only one controller lives at a time: the existing one is torn down, firing OnDestroy and
        // dropping its store subscriptions, before the new copy is made.
        if (m_instance != null)
        {
            m_instance.Destroy();
        }

        GameObject go = ResourcesMgr.instance.LoadFromResources<GameObject>("Interface/Subscription/Subscription");
        SubscriptionController prefab = go.GetComponent<SubscriptionController>();
        // The canvas is disabled on the loaded prefab before Instantiate, so the copy starts
        // hidden until Show or a successful refresh enables it.
        prefab.components.canvas.enabled = false;

        m_instance = Instantiate(prefab);
        // Adding this component runs its Awake at once, which makes it the web-view singleton and
        // destroys any previous one with its GameObject.
        m_instance.gameObject.AddComponent<VodafoneWebView>();
        m_instance.Setup();

        DontDestroyOnLoad(m_instance);
    }

    void Setup()
    {
        share.controller = this;
        payment.controller = this;

        m_productLocalizationComponents = new List<SubscriptionLocalization>();
        m_offerLocalizationComponents = new List<SubscriptionOfferLocalization>();

        // Subscribing before RefreshProducts ensures the result reaches OnPricesRefreshed, which
        // also hides the wait screen RefreshProducts opens.
        SubscribeEvents();

        SetupScreens();
        SetupVodafone();
        RefreshProducts();
        payment.Setup();
    }

    void SetupScreens()
    {
        for (int i = 0; i < screens.Count; i++)
        {
            SubscriptionScreen screen = screens[i];
            screen.Setup(this);
            screen.gameObject.SetActive(false);
        }
    }

    void RefreshProducts()
    {
        WaitScreen.Show();
        RalrezoIAP.GetInstance().RefreshProductsInfo();
    }

    void SetupVodafone()
    {
        if (Config.platform  == Config.Platform.Vodafone)
        {
            WaitScreen.Hide();
            GoTo(SubscriptionScreen.Name.Vodafone);
        }
    }

    public void Destroy()
    {
        // Only the current singleton clears the static reference, so destroying an older copy
        // cannot wipe out a newer one.
        if (m_instance == this)
        {
            m_instance = null;
        }

        if(OnDestroy != null)
        {
            OnDestroy();
        }


        UnsubscribeEvents();

        Destroy(gameObject);
    }

    void SubscribeEvents()
    {
        RalrezoIAP.GetInstance().OnRequestProductsEvent += OnPricesRefreshed;
    }

    void UnsubscribeEvents()
    {
        RalrezoIAP.GetInstance().OnRequestProductsEvent -= OnPricesRefreshed;
        RalrezoIAP.GetInstance().OnBuyTryEvent -= OnBuyTry;
    }

    /// <summary>
    /// Order matters: payment.Setup chooses the product before GoTo shows a screen, and the refresh
    /// at the end runs payment.Setup again with the same productId once prices arrive.
    /// </summary>
    public void Show(bool parentalControl, SubscriptionScreen.Name screenName = SubscriptionScreen.Name.PayMain, string productId = null) 
    {
        // Control Analytics. A paywall shown again while shown keeps a single listener.
        RalrezoIAP.GetInstance().OnBuyTryEvent -= OnBuyTry;
        RalrezoIAP.GetInstance().OnBuyTryEvent += OnBuyTry;
        
        UIMgr.GetInstance().CurrentPopup = UIPopupName.Premium;

        m_productId = productId;
        payment.Setup(productId);
        UXCamMgr.GetInstance().EnableSensitiveMode();

        GoTo(screenName);
        showParentalControl = parentalControl;
        components.canvas.enabled = true;

        if(OnShow != null)
        {
            OnShow();
        }

        Events.Subscription.SendSubscriptionEnter();
        RefreshProducts();
    }

    public void Hide() 
    {
        components.canvas.enabled = false;
        UIMgr.GetInstance().ClosePopup();

        Events.Subscription.SendSubscriptionExit();
        UXCamMgr.GetInstance().DisableSensitiveMode();

        if (OnHide != null)
        {
            OnHide();
        }

        // The listener is dropped last, so purchase results that arrive after hiding no longer
        // reach OnBuyTry.
        RalrezoIAP.GetInstance().OnBuyTryEvent -= OnBuyTry;
    }

    public SubscriptionScreen GetScreen(SubscriptionScreen.Name screenName)
    {
        SubscriptionScreen screen = null;
        screensDict.TryGetValue(screenName, out screen);

        return screen;
    }

    public void GoTo(SubscriptionScreen.Name screenName)
    {
        m_previousScreen = m_actualScreen;

        HideCurrentScreen();

        // TryGetValue writes m_actualScreen even on a miss, setting it to null: the old screen is
        // hidden, nothing is shown, and the next GoTo records null as the previous screen.
        if(screensDict.TryGetValue(screenName, out m_actualScreen))
        {
            m_actualScreen.Show();
        }
    }

    public SubscriptionScreen GetPreviousScreen()
    {
        return m_previousScreen;
    }

    // ------------------------------
    // SCREEN ACTIONS
    // ------------------------------

    public void HideCurrentScreen()
    {
        if(m_actualScreen != null)
        {
            m_actualScreen.Hide();
        }
    }

    /// <summary>
    /// Only raises the event; unlike CallOnFinishSubscription it does not hide the paywall.
    /// </summary>
    public void CallOnFinishCancel()
    {
        if (OnFinishCancel != null)
        {
            OnFinishCancel();
        }
    }

    public void CallOnFinishSubscription()
    {
        Hide();

        if(OnFinishSuccessful != null)
        {
            OnFinishSuccessful();
        }
    }

    // ------------------------------
    // PURCHASE ACTIONS
    // ------------------------------

    void OnPricesRefreshed(bool success)
    {
        WaitScreen.Hide();


        // Both a network connection and a successful refresh are needed; otherwise the app is
        // marked offline and the offline screen opens.
        if (NetworkMgr.GetInstance().HasInternetConnection() && success)
        {
            payment.Setup(m_productId);
            RefreshProductLocalizationComponents();
            components.canvas.enabled = true;
        }
        else
        {
            NetworkMgr.GetInstance().SetInternetConnection(false);
            OfflineModeController.GetInstance().Show(null);
            // Only a paywall that was shown is hidden: the first refresh, from Create, opened none.
            if (components.canvas.enabled)
            {
                Hide();
            }
        }
    }

    public void Buy()
    {
        Buy(RalrezoIAP.GetInstance().GetDefaultPlatform());
    }

    public void Buy(ProductPlatform productPlatform)
    {
		// In the editor the store's payment check is bypassed; when payments are not allowed,
		// nothing happens, not even analytics.
		bool canMakePayments =  RalrezoIAP.GetInstance().CanMakePayments() || Application.isEditor;
		if (canMakePayments)
		{
            Events.Subscription.SendPurchaseClick();

            if (showParentalControl)
			{
				// The purchase starts only in this callback, after the gate succeeds and the
				// network is up, and it reads the product to buy at that moment.
				ParentalControl.Create((bool success, object[] parameters) => {
                    Events.Subscription.SendSubscriptionParentalControl(success.ToString());

                    if (success && NetworkMgr.GetInstance().HasInternetConnection())
					{
						WaitScreen.Show();
                        RalrezoIAP.GetInstance().Buy(payment.GetProductToBuy().InternalID, productPlatform);
					}
				}, new object[0]);
			}
			else if (NetworkMgr.GetInstance().HasInternetConnection())
			{
				WaitScreen.Show();
                RalrezoIAP.GetInstance().Buy(payment.GetProductToBuy().InternalID, productPlatform);
			}
		}
    }

    void OnBuyTry(RalrezoIAP.PurchaseStatus status, RalrezoIAP.ErrorResult error)
    {
        WaitScreen.Hide();
        // Success goes to OnBuyOK. A cancel goes to the EID243 welcome screen only while that
        // experiment is active on the home screen. Everything else, other cancels included, goes
        // to the OnBuyFailed subscriber or, if there is none, to the error screen.
        if (status == RalrezoIAP.PurchaseStatus.Success)
        {
            OnBuyOK();
        }
        else if (status == RalrezoIAP.PurchaseStatus.Cancelled && ExperimentMgr.GetInstance().inExperiment("EID243") && AppController.GetInstance().appScreen == AppScreen.Home)
        {
            GoTo(SubscriptionScreen.Name.EID243_Welcome);
        }
        else if (OnBuyFailed != null)
        {
            // Most of the time failures will send analytics when escaping this cycle and calling OnBuyFail directly
            // We try to see if we can make our code closer to the user to manege this outside (i.e. in Parental Control)
            // so that we decouple the code from the SubscriptionController.
            // In some cases such as in SubscriptionContentTunneling we want to decide ourselves what to do when an error
            // exists, for example to show a share screen.
            // We added this so that we can override the behavior of OnBuyFail
            OnBuyFailed(error);
        }
        else
        {
            OnBuyFail();
        }
    }

    void OnBuyOK()
    {
        // The user refresh runs asynchronously, and only its success marks the cached user as
        // subscribed; the navigation below does not wait for it.
        RalrezoAPI.getInstance().GetCurrentUser((bool success, string txt, int[] errors) => {
            if (success)
            {
                User loggedInUser = RalrezoManager.GetInstance().user;
                loggedInUser.Subscribed = true;
                DebugSystem.Log("Current User Refreshed");
            }
            else
            {
                DebugSystem.LogError("MultiProfile Error", "Can't refresh user info");
            }
        });

        PlayerPrefs.SetString("ShowPostOnboarding", "False");
        Events.Subscription.SendSubscriptionPurchaseOK();
        if (ExperimentMgr.GetInstance().inExperiment("EID243") && AppController.GetInstance().appScreen == AppScreen.Home)
        {
            GoTo(SubscriptionScreen.Name.EID243_Welcome);
        }
        else
        {
            GoTo(SubscriptionScreen.Name.Welcome);
        }
    }

    void OnBuyFail()
    {
        Events.Subscription.SendErrorEnter();
        GoTo(SubscriptionScreen.Name.Error);
    }

    // ------------------------------
    // LOCALIZATION
    // ------------------------------

    public void RefreshProductLocalizationComponents()
    {
        for (int i = 0; i < m_productLocalizationComponents.Count; i++)
        {
            m_productLocalizationComponents[i].Localize();
        }
    }

    public void RefreshOfferLocalizationComponents()
    {
        for (int i = 0; i < m_offerLocalizationComponents.Count; i++)
        {
            m_offerLocalizationComponents[i].Localize();
        }
    }

    public void AddProductLocalizationComponent(SubscriptionLocalization component) 
    {
        // There is no duplicate check, so a component added twice is localized twice per refresh.
        m_productLocalizationComponents.Add(component);
    }

    public void AddOfferLocalizationComponent(SubscriptionOfferLocalization component)
    {
        m_offerLocalizationComponents.Add(component);
    }

    public void RemoveProductLocalizationComponent(SubscriptionLocalization component) 
    {
        if (m_productLocalizationComponents.Contains(component))
        {
            m_productLocalizationComponents.Remove(component);
        }
    }

    public void RemoveOfferLocalizationComponent(SubscriptionOfferLocalization component) 
    {
        if (m_offerLocalizationComponents.Contains(component))
        {
            m_offerLocalizationComponents.Remove(component);
        }
    }


}
