using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads a picture from the content server into an image when asked.
/// </summary>
public class LazyloadingComponent : MonoBehaviour
{
    string m_url;
    Image m_image;

    public void Setup(string url, Image image)
    {
        m_url = url;
        m_image = image;
    }

    public void Load()
    {
        ResourcesMgr.instance.LoadFromURL(m_url, DownloaderMgr.TypeResource.IMAGE, (DownloadedResource resource) =>
        {
            m_image.sprite = resource.GetSprite();
        });
    }
}
