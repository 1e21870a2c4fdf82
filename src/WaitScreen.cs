using UnityEngine;

/// <summary>
/// A screen that tells the user to wait while the store or the server answers.
/// </summary>
public class WaitScreen : MonoBehaviour
{
    const string RESOURCE_PREFAB = "UI/WaitScreen";

    static WaitScreen m_instance;

    public static void Show()
    {
        if (m_instance == null)
        {
            m_instance = Instantiate(ResourcesMgr.instance.LoadFromResources<WaitScreen>(RESOURCE_PREFAB));
            DontDestroyOnLoad(m_instance);
        }

        if (!m_instance.gameObject.activeSelf)
        {
            m_instance.gameObject.SetActive(true);
            UIMgr.GetInstance().CurrentPopup = UIPopupName.WaitScreen;
        }
    }

    public static void Hide()
    {
        if (m_instance != null && m_instance.gameObject.activeSelf)
        {
            m_instance.gameObject.SetActive(false);
            UIMgr.GetInstance().ClosePopup();
        }
    }
}
