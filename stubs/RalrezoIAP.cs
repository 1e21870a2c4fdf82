// Stand-in for the store's billing library (RalrezoIAP): the products come from the catalogue in
// store.json, and the product refresh succeeds while the device is online. It answers unpaid: a
// purchase ends Cancelled unless a test's own call has set the outcome of that one purchase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public enum ProductPlatform { GooglePlay, AppStore, Amazon }

public class StoreProduct
{
    public string InternalID, storeId, currencyCode, currencySymbol, OfferID;
    public double priceAmount;
    public int Months;
    public ProductPlatform platform;
}

public class RalrezoIAP
{
    public enum PurchaseStatus { Success, Cancelled, Failed }
    public enum ErrorResult { None, UserCancelled, PaymentDeclined, ProductUnavailable }

    public delegate void RequestProductsDelegate(bool success);
    public delegate void BuyTryDelegate(PurchaseStatus status, ErrorResult error);

    public event RequestProductsDelegate OnRequestProductsEvent;
    public event BuyTryDelegate OnBuyTryEvent;

    static RalrezoIAP m_instance;
    List<StoreProduct> m_products;
    PurchaseStatus? m_nextStatus;
    ErrorResult m_nextError;

    public static RalrezoIAP GetInstance() => m_instance ??= new RalrezoIAP
    {
        m_products = JsonSerializer.Deserialize<List<StoreProduct>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs", "store.json")), new JsonSerializerOptions { IncludeFields = true })
    };

    public void RefreshProductsInfo() => OnRequestProductsEvent?.Invoke(Application.internetReachability != NetworkReachability.NotReachable);
    public ProductPlatform GetDefaultPlatform() => ProductPlatform.GooglePlay;
    public StoreProduct GetDefaultPlatformStoreProduct(string internalId) => m_products.Find(p => p.InternalID == internalId);
    public bool CanMakePayments() => true;

    /// <summary>A test's own call: the outcome of the next purchase only.</summary>
    public void SetNextPurchaseOutcome(PurchaseStatus status, ErrorResult error = ErrorResult.None)
    {
        m_nextStatus = status;
        m_nextError = error;
    }

    public void Buy(string internalId, ProductPlatform platform)
    {
        PurchaseStatus status = m_nextStatus ?? PurchaseStatus.Cancelled;
        ErrorResult error = m_nextStatus == null ? ErrorResult.UserCancelled : m_nextError;
        m_nextStatus = null;
        if (GetDefaultPlatformStoreProduct(internalId) == null)
        {
            status = PurchaseStatus.Failed;
            error = ErrorResult.ProductUnavailable;
        }
        if (status == PurchaseStatus.Success) RalrezoAPI.getInstance().m_subscribed = true;
        Debug.Log("Store: the purchase of " + internalId + " ended " + status);
        OnBuyTryEvent?.Invoke(status, error);
    }
}
