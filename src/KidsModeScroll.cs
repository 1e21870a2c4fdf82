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

    /// <summary>Where the history row reordered under the selection and left it first, the selected
    /// item is selected again.</summary>
    public void GoNext(bool animated)
    {
        GoTo(Mathf.Max(0, Mathf.Min(Neighbour(1), Current.GetItemsCount() - 1)), animated);
    }

    public void GoPrevious()
    {
        GoTo(Neighbour(-1), true);
    }

    int Neighbour(int step)
    {
        return Current.selected + (m_current == HISTORY ? -step : step);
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
            Current.selected = index;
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
        return Current.GetItem(Current.selected);
    }

    public int GetCurrentIndex()
    {
        return m_current;
    }

    public bool IsFirstSelected()
    {
        return Current.selected == 0;
    }

    public bool IsLastSelected()
    {
        return Current.selected >= Current.GetItemsCount() - 1;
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

    /// <summary>Where the selected item left the scroll, the home tears its preview down and selects
    /// the item now at its place; an emptied scroll hides the video too.</summary>
    void KeepSelection(Action<ItemScroll> change)
    {
        ActivityInterface selected = GetCurrentActivity();
        Array.ForEach(scrolls, change);

        if (GetCurrentActivity() != selected)
        {
            KidsModeController home = UIMgr.GetInstance().GetController<KidsModeController>();
            home.SelectActivity(GetCurrentActivity());
            if (GetCurrentActivity() == null)
            {
                home.kidsVideo.Hide();
            }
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

    /// <summary>Dragging to the left selects the next item, to the right the previous one, through the
    /// home as the user's choice.</summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        int step = m_dragDistance < -KidsModeController.SCROLL_THRESHOLD ? 1 : m_dragDistance > KidsModeController.SCROLL_THRESHOLD ? -1 : 0;
        ActivityInterface neighbour = step == 0 ? null : Current.GetItem(Neighbour(step));
        if (neighbour != null)
        {
            UIMgr.GetInstance().GetController<KidsModeController>().SelectActivity(neighbour, true);
        }
        OnDragStop?.Invoke();
    }
}
