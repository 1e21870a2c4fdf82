/*
 * Decides which store product the paywall sells and reports it to analytics. Setup gathers
 * candidates from the ad-group config, the invitation referral, the general default, the
 * onboarding config and an optional forced id. SetInitialProductsToBuy then ranks them into the
 * product to buy and the original product. Later, SetOfferForBuy, SetOnboardingProductToBuy and
 * SetOriginalForBuy switch products through SetProductToBuy, which also updates analytics context,
 * the user's currency and the labels.
 */
using System;
using UnityEngine;
using UnityEngine.Monetization;
using System.Linq;
using System.Diagnostics;
using Fabric.Crashlytics;
using Belsadex.Lingokids.Analytics;

public class SubscriptionPayment : MonoBehaviour 
{
    [ReadOnly]
    public SubscriptionController controller;

    /// <summary>
    /// These are public, so the inspector can set them too; the Set methods below assign them only
    /// when their condition holds and never clear them, so an earlier value stays.
    /// </summary>
    public StoreProduct productDefaultAdGroup;
    public StoreProduct productInvitation;
    public StoreProduct productDefault;

    /// <summary>
    /// m_productToBuy is what Buy sends to the store; m_originalProduct is the ranked pick that
    /// SetOriginalForBuy returns to and that the offer labels compare against.
    /// </summary>
    StoreProduct m_productToBuy;
    StoreProduct m_originalProduct;
    StoreProduct m_onBoardingProduct;
    StoreProduct m_forcedProduct;

    // This is executed when the data is refreshed, so keep in mind
    // That any setup data here will be resetted each time you go into
    // the subscription screen
    public void Setup(string productId = null)
    {
        // ------------------------------
        // If the user came from an Ad Group the default product is already defined.
        SetProductsAdgroup();

        // ------------------------------
        // Check if the player comes from a Multiprofile
        SetProductsInvitation();

        // ------------------------------
        // Get the general default product for the open subscription
        SetDefaultProducts();

        // ------------------------------
        // Set the product that is shown when payment is cancelled after a certain time
        SetOnBoardingProduct();

        // ------------------------------
        // Forced Product. To be used, for example, in a specific AdGroup.
        SetForcedProduct(productId);

        // ------------------------------
        // Choose the initial product to buy that will be shown.
        SetInitialProductsToBuy();
    }

    void SetProductsAdgroup()
    {
        string adGroup = RalrezoManager.GetInstance().user.adGroupCode;

        if (!String.IsNullOrEmpty(adGroup))
        {
            JSON feature_payment = ConfigJSONReader.Adgroup.ToJSON(adGroup).ToJSON("payment");
            JSON product = feature_payment.ToJSON("defaultProduct");

            string productRead = String.Empty;
            // Each platform reads its own key; any other platform leaves an empty string, which is
            // still passed to the product lookup.
            switch (Config.platform)
            {
                case Config.Platform.Google:
                    productRead = product.ToString("google");
                    break;
                case Config.Platform.Amazon:
                    productRead = product.ToString("amazon");
                    break;
                case Config.Platform.Vodafone:
                    productRead = product.ToString("vodafone");
                    break;
                case Config.Platform.IOs:
                    productRead = product.ToString("apple");
                    break;
                default:
                    break;
            }

            productDefaultAdGroup = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productRead);
        }
    }

    void SetProductsInvitation()
    {
        if (ReferralMgr.GetInstance().IsUserFromInvitation())
        {
            string productRead = ConfigJSONReader.PaymentDefaultProductFromInvitation;
            productInvitation = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productRead);
        }
    }

    void SetDefaultProducts()
    {
        string product = ConfigJSONReader.PaymentDefaultProduct;
        productDefault = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(product);

        // A missing default is only reported, not replaced, so m_productToBuy stays null when no
        // higher-ranked product exists; the editor skips the report.
        if (productDefault == null && !Application.isEditor)
        {
            Crashlytics.RecordCustomException("Subscription Error -> DefaultProduct", "Default product is null or can't be gotten", new StackTrace());
            DebugSystem.LogError("Subscription Error -> DefaultProduct", "Default product is null or can't be gotten");
        }
    }

    void SetOnBoardingProduct()
    {
        JSON onBoardingInfo = ConfigJSONReader.getFeature("onBoarding").ToJSON("postOnboardingProduct");

        string product = string.Empty;
        switch (Config.platform)
        {
            case Config.Platform.Google:
                product = onBoardingInfo.ToString("google");
                break;
            case Config.Platform.Amazon:
                product = onBoardingInfo.ToString("amazon");
                break;
            case Config.Platform.Vodafone:
                product = onBoardingInfo.ToString("vodafone");
                break;
            case Config.Platform.IOs:
                product = onBoardingInfo.ToString("apple");
                break;
            default:
                break;
        }
        m_onBoardingProduct = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(product);
    }

    void SetForcedProduct(string productId)
    {
        if (!string.IsNullOrEmpty(productId))
        {
            m_forcedProduct = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productId);
        }
        else
        {
            // The field is cleared when no id is given, so a forced product from an earlier Show
            // does not carry over.
            m_forcedProduct = null;
        }
    }

    /// <summary>
    /// Later checks win, giving the order forced, then ad group, then invitation, then default; the
    /// invitation and ad-group picks also replace the onboarding product, but a forced one does
    /// not.
    /// </summary>
    void SetInitialProductsToBuy()
    {
        // Default -> ConfigJSONReader.PaymentDefaultProduct || Invitation product.
        m_productToBuy = productDefault;

        // Invitation -> RalrezoManager.GetInstance().user.fromInvitation && ConfigJSONReader.PaymentDefaultProductFromInvitation
        if (productInvitation != null)
        {
            m_productToBuy = productInvitation;
            m_onBoardingProduct = productInvitation;
        }

        // Adgroup -> RalrezoManager.GetInstance().user.adGroupCode -> Set an adgroup code or a fake one for testing purposes
        if (productDefaultAdGroup != null)
        {
            m_productToBuy = productDefaultAdGroup;
            m_onBoardingProduct = productDefaultAdGroup;
        }

        // Forced Product. To be used, for example, in a specific AdGroup.
        if (m_forcedProduct != null)
        {
            m_productToBuy = m_forcedProduct;
        }

        // The final pick becomes the original that offers and SetOriginalForBuy refer back to.
        m_originalProduct = m_productToBuy;
    }

    public void SetProductToBuy(StoreProduct product, bool setAsOriginal = false)
    {
        m_productToBuy = product;

        if (setAsOriginal)
        {
            m_originalProduct = m_productToBuy;
        }

        // The analytics context follows every product change, so later purchase events carry the
        // product now selected.
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Product, product.storeId);
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Product_type, product.InternalID);
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Currency, product.currencyCode);
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Revenue, product.priceAmount.ToString());
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Platform, product.platform.ToString());

        RalrezoManager.GetInstance().user.currency = m_productToBuy.currencyCode;
        // This needs the controller link that SubscriptionController.Setup assigns.
        controller.RefreshProductLocalizationComponents();
    }

    public void SetProductToBuy(string productId, bool setAsOriginal = false)
    {
        // An id the store lookup does not resolve is ignored, and the current product stays.
        StoreProduct product = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productId);
        if (product != null)
        {
            SetProductToBuy(product, setAsOriginal);
        }
    }


    public StoreProduct GetProductToBuy()
    {
        return m_productToBuy;
    }

    public StoreProduct GetOriginalProduct()
    {
        return m_originalProduct;
    }

    // ------------------------
    // Offers
    // ------------------------

    public void SetOriginalForBuy()
    {
        // setAsOriginal is not passed, so the original product stays as it is.
        SetProductToBuy(m_originalProduct);
    }

    public void SetOnboardingProductToBuy()
    {
        if(m_onBoardingProduct != null)
        {
            SetProductToBuy(m_onBoardingProduct);
        }
        else
        {
            // Just in case we will avoid giving an error that breaks all the payment mechanics
            SetOriginalForBuy();
        }
    }

    public void SetOfferForBuy()
    {
        // The offer is looked up from the current product to buy. With no offer, the same product
        // is set again, which still refreshes analytics and product labels before the offer labels
        // are redrawn.
        SetProductToBuy(controller.payment.GetOfferFromProduct(m_productToBuy) ?? m_productToBuy);
        controller.RefreshOfferLocalizationComponents();
    }

    public StoreProduct GetOfferFromProduct(StoreProduct productInfo)
    {
        StoreProduct offerProduct = null;
        // Returns null without logging when there is no product or no offer id; a defined id that
        // the store cannot resolve is logged and also yields null.
        if (productInfo == null || String.IsNullOrEmpty(productInfo.OfferID))
        {
            return offerProduct;
        }
        
        // Ofertita
        offerProduct = RalrezoIAP.GetInstance().GetDefaultPlatformStoreProduct(productInfo.OfferID);
        if (offerProduct == null)
        {
            Crashlytics.RecordCustomException("Subscription Error -> OfferProduct", "Offer product can't be gotten but it's defined in the product", new StackTrace());
            DebugSystem.LogError("Subscription Error -> OfferProduct", "Offer product can't be gotten but it's defined in the product");
        }
        return offerProduct;
    }

	/// <summary>
	/// Goes through GetOfferFromProduct, so an unresolved offer id is logged on every call.
	/// </summary>
	public bool HaveOffer() 
    {
        StoreProduct offerProduct = GetOfferFromProduct(m_productToBuy);
		if (offerProduct == null)
        {
			return false;
		}
		return true;
	}

    // -------------------------------
    // auxiliar functions
    // -------------------------------

    public string GetMonthPrice(StoreProduct product)
    {
        // The total price is divided by the product's month count, and the result is cut to at
        // most two decimals.
        double monthPrice = product.priceAmount / product.Months;

        return FormatMonthPrice(monthPrice);
    }

    string FormatMonthPrice(double price)
    {
        // Truncates rather than rounds, using the current culture's separator: "4.9991" plus "00"
        // cut two places after the separator gives "4.99", 4.5 gives "4.50", and a whole 5 has no
        // separator and stays "5".
        var priceString = price.ToString();
        var decimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        if (priceString.Contains(decimalSeparator))
        {
            priceString += "00";
            var decimalPrecision = 2;
            var decimalOffset = priceString.IndexOf(decimalSeparator) + decimalPrecision + decimalSeparator.Length;
            decimalOffset = Mathf.Min(decimalOffset, priceString.Length);
            priceString = priceString.Substring(0, decimalOffset);
        }

        return priceString;
    }

}
