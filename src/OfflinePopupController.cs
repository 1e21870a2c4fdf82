/// <summary>
/// The home's popup that tells the child the game is offline.
/// </summary>
public class OfflinePopupController : PopupController
{
    static OfflinePopupController m_instance;

    /// <summary>Offline, and not open already.</summary>
    public static bool ShouldShow()
    {
        return !NetworkMgr.GetInstance().HasInternetConnection() && m_instance == null;
    }

    public static void Open()
    {
        m_instance = Open<OfflinePopupController>("UI/OfflinePopup");
    }
}
