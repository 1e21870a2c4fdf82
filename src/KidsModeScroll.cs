using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The home's two item scrolls, history at index 0 and activities at 1, with the selection in
/// each. The history scroll is mirrored: there GoNext moves toward item 0. A drag past the
/// threshold moves one item.
/// </summary>
public class KidsModeScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    const int HISTORY = 0;
    const int ACTIVITIES = 1;

    public ItemScroll[] scrolls;

    public event Action<int> OnScrollChanged;
    public event Action<ActivityInterface> OnActivitySelected;
    public event Action OnDragStart;
    public event Action OnDragStop;

    int m_current = ACTIVITIES;
    int[] m_selected = new int[2];
    List<int> m_lockedScrolls = new List<int>();
    float m_dragDistance;

    public ItemScroll historyScroll
    {
        get { return scrolls[HISTORY]; }
    }

    ItemScroll Current
    {
        get { return scrolls[m_current]; }
    }

    /// <summary>Fills both scrolls and selects last, or else the first activity.</summary>
    public void Init(List<ActivityInterface> activities, ActivityInterface last)
    {
        scrolls[HISTORY].SetItems(ActivityHistoryMgr.GetInstance().GetHistory());
        scrolls[ACTIVITIES].SetItems(activities);
        m_current = ACTIVITIES;
        GoTo(Mathf.Max(0, Current.IndexOf(last)), false);
    }

    public void GoNext(bool animated)
    {
        GoTo(m_selected[m_current] + (m_current == HISTORY ? -1 : 1), animated);
    }

    public void GoPrevious()
    {
        GoTo(m_selected[m_current] + (m_current == HISTORY ? 1 : -1), true);
    }

    public void GoTo(ActivityInterface activity, bool animated = true)
    {
        GoTo(Current.IndexOf(activity), animated);
    }

    /// <summary>Selects the item of the current scroll; an index outside it is ignored.</summary>
    public void GoTo(int index, bool animated)
    {
        if (Current.GetItem(index) != null)
        {
            m_selected[m_current] = index;
            OnActivitySelected?.Invoke(Current.GetItem(index));
        }
    }

    /// <summary>Refused for a locked scroll.</summary>
    public void GotoScroll(int index, bool animated, bool notify)
    {
        if (HasLockedScroll(index))
        {
            return;
        }

        m_current = index;
        if (notify)
        {
            OnScrollChanged?.Invoke(index);
        }
    }

    public ActivityInterface GetCurrentActivity()
    {
        return Current.GetItem(m_selected[m_current]);
    }

    public int GetCurrentIndex()
    {
        return m_current;
    }

    public bool IsFirstSelected()
    {
        return m_selected[m_current] == 0;
    }

    public bool IsLastSelected()
    {
        return m_selected[m_current] >= Current.GetItemsCount() - 1;
    }

    public void AddLockedScroll(int index)
    {
        m_lockedScrolls.Add(index);
    }

    public void RemoveLockedScroll(int index)
    {
        m_lockedScrolls.Remove(index);
    }

    public bool HasLockedScroll(int index)
    {
        return m_lockedScrolls.Contains(index);
    }

    public void RemoveNotDownloadedActivities()
    {
        KeepSelection(scroll => scroll.Filter(activity => activity.IsDownloaded()));
    }

    public void RestoreAllActivities()
    {
        KeepSelection(scroll => scroll.Restore());
    }

    /// <summary>The selected item stays selected where it is still shown; else the item now at its
    /// place, or the last, is selected.</summary>
    void KeepSelection(Action<ItemScroll> change)
    {
        ActivityInterface selected = GetCurrentActivity();
        Array.ForEach(scrolls, change);

        for (int i = 0; i < scrolls.Length; i++)
        {
            m_selected[i] = Mathf.Max(0, Mathf.Min(m_selected[i], scrolls[i].GetItemsCount() - 1));
        }

        if (Current.IndexOf(selected) >= 0)
        {
            m_selected[m_current] = Current.IndexOf(selected);
        }
        else
        {
            GoTo(m_selected[m_current], false);
        }
    }

    public void RefreshUI()
    {
        Array.ForEach(scrolls, scroll => scroll.RefreshUI());
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_dragDistance = 0;
        OnDragStart?.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        m_dragDistance += eventData.delta.x;
    }

    /// <summary>Dragging to the left brings the next item, to the right the previous one.</summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_dragDistance < -KidsModeController.SCROLL_THRESHOLD)
        {
            GoNext(true);
        }
        else if (m_dragDistance > KidsModeController.SCROLL_THRESHOLD)
        {
            GoPrevious();
        }
        OnDragStop?.Invoke();
    }
}
