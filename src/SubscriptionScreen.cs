using UnityEngine;

/// <summary>
/// One screen of the paywall. Its buttons call the controller's and the payment's public methods.
/// </summary>
public class SubscriptionScreen : MonoBehaviour
{
    public enum Name
    {
        PayMain,
        Offer,
        Vodafone,
        Welcome,
        EID243_Welcome,
        Error,
        Thanks
    }

    public Name screenName;

    /// <summary>The button that opens the carrier screen, where this screen has one.</summary>
    public GameObject vodafoneButton;

    public void Setup(SubscriptionController controller)
    {
        controller.screensDict[screenName] = this;

        VodafoneSubscriptionController vodafone = GetComponent<VodafoneSubscriptionController>();
        if (vodafone != null)
        {
            vodafone.controller = controller;
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);

        if (vodafoneButton != null)
        {
            vodafoneButton.SetActive(VodafoneSubscriptionController.EnableVodafoneButton());
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
