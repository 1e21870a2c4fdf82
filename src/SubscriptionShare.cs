/*
 * Handles the share step after a purchase. OnShare posts a text built from a localized prefix, the
 * configured link and the user id; OnShareLater reports whether sharing happened and finishes the
 * subscription flow.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Lingokids.Analytics;

public class SubscriptionShare : MonoBehaviour
{
    [ReadOnly]
    public SubscriptionController controller;

    public Text laterText;

    /// <summary>
    /// Set once a share is sent and never reset.
    /// </summary>
    bool m_shared = false;

    public void OnShare()
    {
        Events.Share.SendShareSent("other");
        string shareText = Localization.GetText("subscription.sharelove.shareOtherLink") + ConfigJSONReader.getFeature("share").ToJSON("payment").ToString("shareOtherLink") + RalrezoManager.GetInstance().user.id;
        SocialShare.ShareOnOther(shareText);

        laterText.text = Localization.GetText("subscription.sharelove.continue");

        m_shared = true;
    }

    public void OnShareLater()
    {
        if(m_shared)
        {
            Events.Share.SendShareExit("yes");
        }
        else
        {
            Events.Share.SendShareExit("no");
        }

        controller.CallOnFinishSubscription();
    }
}
