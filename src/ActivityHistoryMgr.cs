using System;
using System.Collections.Generic;

/// <summary>
/// The activities played, newest first, without repeats and up to a bounded length.
/// </summary>
public class ActivityHistoryMgr
{
    const int MAX_HISTORY = 6;

    static ActivityHistoryMgr m_instance;

    public event Action<ActivityInterface> OnAdd;
    public event Action<ActivityInterface> OnRemove;

    List<ActivityInterface> m_history = new List<ActivityInterface>();

    public static ActivityHistoryMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new ActivityHistoryMgr();
        }
        return m_instance;
    }

    public List<ActivityInterface> GetHistory()
    {
        return new List<ActivityInterface>(m_history);
    }

    public bool ShouldShowHistory()
    {
        return m_history.Count > 0;
    }

    /// <summary>The activity goes first; past the bound, the oldest leaves.</summary>
    public void Add(ActivityInterface activity)
    {
        m_history.Remove(activity);
        m_history.Insert(0, activity);
        OnAdd?.Invoke(activity);

        if (m_history.Count > MAX_HISTORY)
        {
            ActivityInterface oldest = m_history[MAX_HISTORY];
            m_history.RemoveAt(MAX_HISTORY);
            OnRemove?.Invoke(oldest);
        }
    }
}
