using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the home's scroll: an icon per activity, locked where the user can't play it. Going
/// offline filters the row; Restore brings back all its items.
/// </summary>
public class ItemScroll : MonoBehaviour
{
    public LazyloadingComponent itemPrefab;

    /// <summary>The index of the row's selected item.</summary>
    public int selected;

    List<ActivityInterface> m_all = new List<ActivityInterface>();
    List<ActivityInterface> m_items = new List<ActivityInterface>();
    List<LazyloadingComponent> m_icons = new List<LazyloadingComponent>();

    public void SetItems(List<ActivityInterface> activities)
    {
        m_all = new List<ActivityInterface>(activities);
        Restore();
    }

    public int GetItemsCount()
    {
        return m_items.Count;
    }

    public ActivityInterface GetItem(int index)
    {
        return index >= 0 && index < m_items.Count ? m_items[index] : null;
    }

    public int IndexOf(ActivityInterface activity)
    {
        return m_items.IndexOf(activity);
    }

    /// <summary>The activity goes first, without repeats.</summary>
    public void AddItem(ActivityInterface activity)
    {
        m_all.Remove(activity);
        m_all.Insert(0, activity);
        Restore();
    }

    public void RemoveItem(ActivityInterface activity)
    {
        m_all.Remove(activity);
        Restore();
    }

    public void Filter(Predicate<ActivityInterface> keep)
    {
        ShowItems(m_all.FindAll(keep));
    }

    public void Restore()
    {
        ShowItems(m_all);
    }

    /// <summary>The selected item stays selected where it is still shown; else the item now at its
    /// place, or the last.</summary>
    void ShowItems(List<ActivityInterface> items)
    {
        ActivityInterface kept = GetItem(selected);
        m_icons.ForEach(icon => Destroy(icon.gameObject));
        m_icons.Clear();
        m_items = new List<ActivityInterface>(items);

        foreach (ActivityInterface activity in m_items)
        {
            LazyloadingComponent icon = Instantiate(itemPrefab);
            icon.transform.SetParent(transform, false);
            icon.Setup(activity.IconURL, icon.GetComponent<Image>());
            icon.Load();
            m_icons.Add(icon);
        }
        selected = IndexOf(kept) >= 0 ? IndexOf(kept) : Mathf.Max(0, Mathf.Min(selected, m_items.Count - 1));
        RefreshUI();
    }

    /// <summary>Shows the lock on the items the user can't play.</summary>
    public void RefreshUI()
    {
        IHome home = UIMgr.GetInstance().GetController<IHome>();
        for (int i = 0; i < m_items.Count; i++)
        {
            m_icons[i].transform.GetChild(0).gameObject.SetActive(!home.IsActivityPlayable(m_items[i]));
        }
    }
}
