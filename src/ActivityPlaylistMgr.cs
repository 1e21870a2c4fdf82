/// <summary>
/// The activity being played. Its exit tells the home whether it was completed: a video that
/// played to its end was, one left early was not, and a game says itself.
/// </summary>
public class ActivityPlaylistMgr
{
    public delegate void ExitDelegate(ActivityInterface lastActivity, bool completed, bool fullScreen);

    static ActivityPlaylistMgr m_instance;

    public event ExitDelegate OnExit;

    ActivityInterface m_activity;
    bool m_completed;

    public static ActivityPlaylistMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new ActivityPlaylistMgr();
        }
        return m_instance;
    }

    public void Enter(ActivityInterface activity)
    {
        m_activity = activity;
        m_completed = false;
    }

    public void SetCompleted()
    {
        m_completed = true;
    }

    public bool IsCompleted()
    {
        return m_completed;
    }

    public void Exit(bool fullScreen)
    {
        OnExit?.Invoke(m_activity, m_completed, fullScreen);
    }
}
