using UnityEngine;

/// <summary>
/// A popup that invites to subscribe.
/// </summary>
public class TeaserMgr : MonoBehaviour
{
    void Awake()
    {
        UIMgr.GetInstance().CurrentPopup = UIPopupName.Teaser;
    }

    /// <summary>Opens the paywall once the parental gate is passed.</summary>
    public void OnButtonPressed()
    {
        ParentalControl.Create((bool success, object[] parameters) =>
        {
            if (success)
            {
                SubscriptionController.GetInstance().Show(false);
            }
        });
    }

    public void OnBackPressed()
    {
        Destroy(gameObject);
        UIMgr.GetInstance().ClosePopup();
    }
}
