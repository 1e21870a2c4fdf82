using System;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loads assets from the game's Resources, and pictures and sounds from the content server.
/// </summary>
public class ResourcesMgr
{
    static ResourcesMgr m_instance;

    public static ResourcesMgr instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ResourcesMgr();
            }
            return m_instance;
        }
    }

    public T LoadFromResources<T>(string path) where T : UnityEngine.Object
    {
        return Resources.Load<T>(path);
    }

    /// <summary>The callback runs once the download has succeeded.</summary>
    public void LoadFromURL(string url, DownloaderMgr.TypeResource type, Action<DownloadedResource> callback)
    {
        DownloaderMgr.GetInstance().Download(url, (UnityWebRequest request) =>
        {
            if (request.result == UnityWebRequest.Result.Success)
            {
                callback(new DownloadedResource(request));
            }
        });
    }
}
