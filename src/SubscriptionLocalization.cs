/*
 * Fills a Text with the paywall string for the product currently chosen in SubscriptionPayment,
 * picking the text by labelID and inserting prices. Each instance registers with the controller in
 * Start, so RefreshProductLocalizationComponents can redraw it when the product or prices change,
 * and unregisters in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionLocalization : MonoBehaviour 
{
    public string labelID;

    Text m_textUI;
    SubscriptionPayment m_payment;
    StoreProduct m_product;
    
    string m_localizationID;

    void Awake()
    {
        m_textUI = GetComponent<Text>();
    }

    /// <summary>
    /// Registration is done in Start rather than Awake because the controller instance is assigned
    /// only after Instantiate returns, while Awake of active children runs during it.
    /// </summary>
    void Start()
    {
        SubscriptionController.GetInstance().AddProductLocalizationComponent(this);
        Localize();
    }

    void OnDestroy()
    {
        SubscriptionController.GetInstance().RemoveProductLocalizationComponent(this);
    }

    public void Localize()
    {
        m_payment = SubscriptionController.GetInstance().payment;
        m_product = m_payment.GetProductToBuy();

        string productID = m_product.InternalID;
        if (String.IsNullOrEmpty(productID))
        {
            productID = "default";
        }
        // Example: InternalID "annual" with labelID "price" gives the key
        // "product.annual.paywall.price"; an empty id gives "product.default.paywall.price".
        m_localizationID = $"product.{productID}.paywall.";

        SetText();
    }

    void SetText()
    {
        string localizationID = m_localizationID + labelID;
        string localizedString = Localization.GetText(localizationID);

        string monthPrice = m_payment.GetMonthPrice(m_product);
        string price = m_product.priceAmount.ToString();
        string currencySymbol = m_product.currencySymbol;
        string platform = null;
        switch (Config.platform)
        {
            case Config.Platform.IOs:
                platform = "apple";
                break;
            case Config.Platform.Google:
                platform = "google";
                break;
            case Config.Platform.Amazon:
                platform = "amazon";
                break;
            case Config.Platform.Vodafone:
                platform = "vodafone";
                break;
            default:
                break;
        }

        // For terms2, a platform key such as "product.annual.paywall.termsText.google" replaces
        // the text, but only when that key exists.
        if (labelID == "terms2")
        {
            string platformText = $"{m_localizationID}termsText.{platform}";
            if (Localization.HasText(platformText))
            {
                localizedString = Localization.GetText(platformText);
            }
        }

        // The price label gets the monthly price and terms2 gets the full price; other labels are
        // shown as localized.
        switch (labelID)
        {
            case "price":
                localizedString = localizedString.Replace("#PRICE#", monthPrice);
                localizedString = localizedString.Replace("#CURRENCY_SYMBOL#", currencySymbol);
                break;
            case "terms2":
                localizedString = localizedString.Replace("#PRICE#", price);
                localizedString = localizedString.Replace("#CURRENCY_SYMBOL#", currencySymbol);
                break;
            default:
                break;
        }

        m_textUI.text = localizedString;
    }
}
