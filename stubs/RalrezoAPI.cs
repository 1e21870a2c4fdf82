// Stand-in for the account server's client (RalrezoAPI): it holds one account on this machine,
// subscribed only once a store purchase was confirmed. It answers in the next frame, with an error
// while the device is offline.
using System;
using System.Text.Json;
using UnityEngine;

public class RalrezoAPI
{
    public delegate void Callback(bool success, string text, int[] errors);

    /// <summary>The carrier's payment page: a setting pointing at this machine.</summary>
    public static string carrierPage = "http://localhost:8080/carrier/pay";

    /// <summary>The account's ad group, invitation and trial: settings, empty and false unless set.</summary>
    public static string adGroupCode = "";
    public static bool fromInvitation, trialEnjoyed;

    static RalrezoAPI m_instance;
    string m_id = Guid.NewGuid().ToString("N").Substring(0, 8);
    internal bool m_subscribed;

    public static RalrezoAPI getInstance() => m_instance ??= new RalrezoAPI();

    static void Answer(Callback callback, object body, int error = 0) => Host.Post(() =>
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) error = 503;
        callback(error == 0, error == 0 ? JsonSerializer.Serialize(body) : "", error == 0 ? new int[0] : new[] { error });
    });

    public void GetCurrentUser(Callback callback) => Answer(callback, new { id = m_id, subscribed = m_subscribed, adGroupCode, fromInvitation, trialEnjoyed });

    /// <summary>The carrier's payment page for the product; an unknown (empty) product is refused.</summary>
    public void VodafoneBuy(string storeId, Callback callback) =>
        Answer(callback, new { url = carrierPage + "?product=" + Uri.EscapeDataString(storeId) }, string.IsNullOrEmpty(storeId) ? 400 : 0);
}
