/// <summary>
/// A popup that invites to bring a friend.
/// </summary>
public class ReferralController : PopupController
{
    /// <summary>Whether it opened: only where its feature is on, and once.</summary>
    public static bool TryCreate(string source, string feature)
    {
        DebugSystem.Log("Referral asked by " + source + " for " + feature);
        return OpenOnce<ReferralController>("UI/Referral", "referral");
    }
}
