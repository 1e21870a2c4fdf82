/// <summary>
/// A popup that rewards rating the app.
/// </summary>
public class RateUsRewardController : PopupController
{
    /// <summary>Whether it opened: only where its feature is on, and once.</summary>
    public static bool TryCreate()
    {
        return OpenOnce<RateUsRewardController>("UI/RateUsReward", "rateUsReward");
    }
}
