/*
 * Drives a web-based purchase screen. Start reads the main product list and product details from
 * the feature config, picks the product for each option and fills the price, monthly-total, trial
 * and button texts. BuyProduct stores the chosen option's JSON and calls Buy, which may pass
 * through the parental gate before asking RalrezoAPI for a purchase. A successful reply opens
 * VodafoneWebView on the returned url, and its result arrives in OnVodafoneSubscription.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Lingokids.Analytics;

public class VodafoneSubscriptionController : MonoBehaviour
{
    [ReadOnly]
	public SubscriptionController controller;
    public VodafoneSubscriptionComponents components;

    JSON m_productToBuy;
    JSON[] m_defaultProducts;
    JSON m_productsAvailable;
    JSON[] m_productsShown;
    bool m_requestEnded;

    // Use this for initialization
    void Start()
    {
        Setup();
        SetUI();
    }

    /// <summary>
    /// True only when the feature config is not empty and its enabledGoogle flag is set.
    /// </summary>
    public static bool EnableVodafoneButton()
    {
        JSON feature = ConfigJSONReader.getFeature("vodafone");
        return  (!String.IsNullOrEmpty(feature.serialized) && feature.ToBoolean("enabledGoogle"));
    }

    void Setup()
    {
        m_defaultProducts = ConfigJSONReader.getFeature("vodafone").ToArray<JSON>("main_products");
        m_productsAvailable = ConfigJSONReader.getFeature("vodafone").ToJSON("products_info");
    }

    void SetUI()
    {
        bool userEnjoyedTrial = RalrezoManager.GetInstance().user.TrialEnjoyed;
        m_productsShown = new JSON[m_defaultProducts.Length];

        // The UI arrays in components need at least as many entries as main_products, because
        // option i writes index i.
        for (int i = 0; i < m_defaultProducts.Length; i++)
        {
            JSON auxOption = m_defaultProducts[i];
            JSON auxProduct = m_productsAvailable.ToJSON(auxOption.ToString("key"));

            //si no esta definido o el user ya ha disfrutado del periodo de prueba pasar al fallback
            if (String.IsNullOrEmpty(auxProduct.serialized) || userEnjoyedTrial)
            {
                auxProduct = m_productsAvailable.ToJSON(auxOption.ToString("fallback"));
            }

            m_productsShown[i] = auxProduct;
            SetUIProductData(auxProduct, i);
        }
    }

    void SetUIProductData(JSON productData, int option)
    {
        float auxPrice = productData.ToFloat("price");
        int months = productData.ToInt("subscription_months");
        // Example: a price of 29.99 over 6 months gives about 4.998, shown as "5.00€" in the
        // monthly-total text, while the price label shows "29.99€".
        float auxMonthPrice = auxPrice / months;
        string auxPriceStr = FormatPrice(auxPrice);
        string auxMonthPriceStr = FormatPrice(auxMonthPrice);
        string auxTimeTotalStr = Localization.GetText("subscription.Vodafone.totaltime").Replace("#PRICE#", auxMonthPriceStr);
        components.prices[option].text = auxPriceStr;
        components.time_totals[option].text = auxTimeTotalStr;
        // The trial marks and the button wording both follow TrialEnjoyed, matching the fallback
        // choice made in SetUI.
        components.trials[option].enabled = (!RalrezoManager.GetInstance().user.TrialEnjoyed);

        string buttonText = string.Empty;
        if (RalrezoManager.GetInstance().user.TrialEnjoyed)
        {
            buttonText = Localization.GetText("subscription.Vodafone.buy_normal");
        }
        else
        {
            buttonText = Localization.GetText("subscription.Vodafone.buy_trial");
        }

        components.buttonTexts[option].text = buttonText;
    }

    string FormatPrice(float price)
    {
		// Rounds to two decimals in the current culture and appends the euro sign.
		return price.ToString("0.00") + "€";
    }

    public void Buy()
    {
        // Expects m_productToBuy to be set, which BuyProduct does before calling here.
        Events.Vodafone.SendSubscriptionPurchaseClick(m_productToBuy.ToString("id_store"));

        if (controller.showParentalControl)
        {
            ParentalControl.Create((bool success, object[] parameters) => 
            {
                Events.Subscription.SendSubscriptionParentalControl(success.ToString());
                if (success)
                {
                    // In the editor the store call is skipped and a result is simulated directly.
                    if (!Application.isEditor)
                    {
                        RalrezoAPI.getInstance().VodafoneBuy(m_productToBuy.ToString("id_store"), VodafoneResult);
                        WaitScreen.Show();
                    }
                    else
                    {
                        OnVodafoneSubscription(false, string.Empty);
                    }
                }
            }, null);
        }
        else
        {

            if (!Application.isEditor)
            {
                RalrezoAPI.getInstance().VodafoneBuy(m_productToBuy.ToString("id_store"), VodafoneResult);
                WaitScreen.Show();
            }
            else
            {
                OnVodafoneSubscription(true, string.Empty);
            }
        }
    }

    public void BuyProduct(int option)
    {
        m_productToBuy = m_productsShown[option];
        Buy();
    }

    void VodafoneResult(bool success, string result, int[] errors)
    {
        // A failed request only hides the wait screen and logs, so the user stays on the current
        // screen.
        WaitScreen.Hide();
		if (success)
		{
			JSON json = new JSON();
			// The reply is parsed as JSON, and its url field is the page loaded in the web view.
			json.serialized = result;
            VodafoneWebView.GetInstance().Show(json.ToString("url"), OnVodafoneSubscription);
        }
        else
        {
            DebugSystem.LogError("Vodafone", "The request to vodafone failed");
        }
    }

    void OnVodafoneSubscription(bool success, string status_response) 
    {
        // Input was blocked when the web view opened, so it is released here whatever the outcome.
        AppController.SetInputBlocked(false);

        if (success)
        {
            // The user is flagged locally before the thanks screen and analytics; the price is
            // reported with the fixed currency code EUR.
            RalrezoManager.GetInstance().user.Subscribed = true;
            RalrezoManager.GetInstance().user.FromVodafone = true;
            controller.GoTo(SubscriptionScreen.Name.Thanks);
            Events.Vodafone.SendSubscriptionPurchaseOK(m_productToBuy.ToString("id_store"), m_productToBuy.ToFloat("price").ToString(), "EUR");
        }
        else
        {
            DebugSystem.LogError("Vodafone Purchase", "Buy was not successful: " + status_response);
        }
    }

}
