/*
 * Forwards each home button press to the controller and keeps no state of its own.
 */
using UnityEngine;

/// <summary>
/// The kids home's buttons.
/// </summary>
public class KidsModeActions : MonoBehaviour
{
    public KidsModeController controller;

    public void OnLeftArrowPressed()
    {
        controller.SelectPreviousActivity(true);
    }

    public void OnRightArrowPressed()
    {
        controller.SelectNextActivity(true);
    }

    public void OnPlayPressed()
    {
        controller.RunActivity();
    }

    public void OnPremiumPressed()
    {
        controller.ShowPremiumScreen();
    }

    public void OnParentsPressed()
    {
        controller.GoToEducatorsMode();
    }

    public void OnHistoryPressed()
    {
        // The history button toggles. From history it returns to the activities, and from anywhere
        // else it opens history, so repeated presses alternate between the two.
        if (controller.IsOnHistory())
        {
            controller.ChangeToActivities();
        }
        else
        {
            controller.ChangeToHistory();
        }
    }
}
