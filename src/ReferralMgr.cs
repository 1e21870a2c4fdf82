/// <summary>
/// Reports whether the current account came from an invitation, as last stored by the account
/// manager.
/// </summary>
public class ReferralMgr
{
    static ReferralMgr m_instance;

    public static ReferralMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new ReferralMgr();
        }
        return m_instance;
    }

    public bool IsUserFromInvitation()
    {
        return RalrezoManager.GetInstance().user.fromInvitation;
    }
}
