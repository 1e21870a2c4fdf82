using UnityEngine;

/// <summary>
/// A popup on its prefab: opening it makes it the current popup, its close button closes it.
/// </summary>
public class PopupController : MonoBehaviour
{
    public UIPopupName popupName;

    protected static T Open<T>(string prefab) where T : PopupController
    {
        T popup = Instantiate(ResourcesMgr.instance.LoadFromResources<T>(prefab));
        UIMgr.GetInstance().CurrentPopup = popup.popupName;
        return popup;
    }

    /// <summary>Opens the popup where its config feature is enabled and it was not shown before.</summary>
    protected static bool OpenOnce<T>(string prefab, string feature) where T : PopupController
    {
        if (!ConfigJSONReader.getFeature(feature).ToBoolean("enabled") || PlayerPrefs.GetInt(feature + "Shown") == 1)
        {
            return false;
        }

        PlayerPrefs.SetInt(feature + "Shown", 1);
        Open<T>(prefab);
        return true;
    }

    public void Close()
    {
        Destroy(gameObject);
        UIMgr.GetInstance().ClosePopup();
    }
}
