/// <summary>
/// The logged-in account.
/// </summary>
public class User
{
    /// <summary>
    /// RefreshUser fills id, adGroupCode, Subscribed, TrialEnjoyed and fromInvitation from the
    /// account server's answer.
    /// </summary>
    public string id;
    public string adGroupCode;
    public string currency;
    public bool Subscribed;
    public bool TrialEnjoyed;
    public bool FromVodafone;
    public bool fromInvitation;
}
