// Stand-in for the account server's client (RalrezoAPI): it holds one account on this machine,
// subscribed only once a store purchase was confirmed, and answers nothing while the device is
// offline.
using System;
using System.Text.Json;
using UnityEngine;

public class RalrezoAPI
{
    public delegate void Callback(bool success, string text, int[] errors);

    /// <summary>The carrier's payment page: a setting pointing at this machine.</summary>
    public static string carrierPage = "http://localhost:8080/carrier/pay";

    static RalrezoAPI m_instance;
    string m_id = Guid.NewGuid().ToString("N").Substring(0, 8);
    internal bool m_subscribed;

    public static RalrezoAPI getInstance() => m_instance ??= new RalrezoAPI();

    static bool Offline(Callback callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable) return false;
        callback(false, "", new[] { 503 });
        return true;
    }

    public void GetCurrentUser(Callback callback)
    {
        if (!Offline(callback)) callback(true, JsonSerializer.Serialize(new { id = m_id, subscribed = m_subscribed }), new int[0]);
    }
}
