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

    public void Setup(SubscriptionController controller)
    {
        controller.screensDict[screenName] = this;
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
