/*
 * Fills a Text for the offer view by comparing the original product with its offer; when no offer
 * is defined, the original stands in for it. It registers with the controller in Start, so
 * SetOfferForBuy can redraw it through RefreshOfferLocalizationComponents, and it reads keys of
 * the form "product.{id}.offer.{labelID}".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionOfferLocalization : MonoBehaviour 
{
    public string labelID;

    Text m_textUI;
    SubscriptionPayment m_payment;
    StoreProduct product;
    StoreProduct productOffer;

    string m_localizationOfferID;
    string m_localizationProductID;

    void Awake()
    {
        m_textUI = GetComponent<Text>();
    }

    void Start()
    {
        SubscriptionController.GetInstance().AddOfferLocalizationComponent(this);
        Localize();
    }

    void OnDestroy()
    {
        SubscriptionController.GetInstance().RemoveOfferLocalizationComponent(this);
    }

    public void Localize()
    {
        m_payment = SubscriptionController.GetInstance().payment;
        // The original product is used, not the product to buy, so after SetOfferForBuy the old
        // price still comes from the product the offer replaced.
        product = m_payment.GetOriginalProduct();
        productOffer = m_payment.GetOfferFromProduct(product) ?? product;

        string productId = product.InternalID;
        string offerId = productOffer.InternalID;

        if (String.IsNullOrEmpty(productId))
        {
            productId = "default";
        }

        if (String.IsNullOrEmpty(offerId))
        {
            offerId = "default";
        }

        // With no offer, both prefixes name the same product, so the old and new prices read
        // matching keys.
        m_localizationProductID = $"product.{productId}.offer.";
        m_localizationOfferID = $"product.{offerId}.offer.";

        SetLocalization();
    }

    void SetLocalization()
    {
        string productLocalization = m_localizationProductID + labelID;
        string oldLocalizedString = Localization.GetText(productLocalization);

        string offerLocalization = m_localizationOfferID + labelID;
        string offerLocalizedString = Localization.GetText(offerLocalization);

        // oldPrice shows the original's monthly price, newPrice the offer's monthly price and
        // terms2 the offer's full price; any other label shows the original product's text
        // unchanged.
        switch (labelID)
        {
            case "oldPrice":
                oldLocalizedString = oldLocalizedString.Replace("#PRICE#", m_payment.GetMonthPrice(product));
                oldLocalizedString = oldLocalizedString.Replace("#CURRENCY_SYMBOL#", product.currencySymbol);

                m_textUI.text = oldLocalizedString;
                break;
            case "newPrice":
                offerLocalizedString = offerLocalizedString.Replace("#PRICE#", m_payment.GetMonthPrice(productOffer));
                offerLocalizedString = offerLocalizedString.Replace("#CURRENCY_SYMBOL#", productOffer.currencySymbol);

                m_textUI.text = offerLocalizedString;
                break;
            case "terms2":
                offerLocalizedString = offerLocalizedString.Replace("#PRICE#", productOffer.priceAmount.ToString());
                offerLocalizedString = offerLocalizedString.Replace("#CURRENCY_SYMBOL#", productOffer.currencySymbol);
                
                m_textUI.text = offerLocalizedString;
                break;
            default:
                m_textUI.text = oldLocalizedString;
                break;
        }
    }
}
