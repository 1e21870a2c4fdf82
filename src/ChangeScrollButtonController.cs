using UnityEngine;

/// <summary>
/// The button that switches between the activities and the history, showing where it leads.
/// </summary>
public class ChangeScrollButtonController : MonoBehaviour
{
    public enum ButtonState
    {
        Activities,
        History
    }

    public GameObject historyIcon;
    public GameObject activitiesIcon;

    /// <summary>On the activities it leads to the history, and the other way round.</summary>
    public void ChangeButtonState(ButtonState state)
    {
        historyIcon.SetActive(state == ButtonState.Activities);
        activitiesIcon.SetActive(state == ButtonState.History);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
