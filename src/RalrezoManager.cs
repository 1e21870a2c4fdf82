using System;

/// <summary>
/// Holds the account of the user, as the account server last answered it.
/// </summary>
public class RalrezoManager
{
    static RalrezoManager m_instance;

    public User user = new User();

    public static RalrezoManager GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new RalrezoManager();
        }
        return m_instance;
    }

    /// <summary>Reads the account from the server; the callback gets whether it answered.</summary>
    public void RefreshUser(Action<bool> callback)
    {
        RalrezoAPI.getInstance().GetCurrentUser((bool success, string text, int[] errors) =>
        {
            if (success)
            {
                JSON account = new JSON();
                account.serialized = text;
                user.id = account.ToString("id");
                user.Subscribed = account.ToBoolean("subscribed");
                user.adGroupCode = account.ToString("adGroupCode");
                user.fromInvitation = account.ToBoolean("fromInvitation");
                user.TrialEnjoyed = account.ToBoolean("trialEnjoyed");
            }

            if (callback != null)
            {
                callback(success);
            }
        });
    }
}
