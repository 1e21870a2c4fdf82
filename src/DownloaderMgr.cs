using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads from the content server one at a time, in the order asked, or with new downloads
/// first when that priority is set. What was downloaded is kept for the run.
/// </summary>
public class DownloaderMgr : MonoBehaviour
{
    public enum TypeResource
    {
        IMAGE,
        SOUND
    }

    static DownloaderMgr m_instance;

    List<KeyValuePair<string, Action<UnityWebRequest>>> m_queue = new List<KeyValuePair<string, Action<UnityWebRequest>>>();
    Dictionary<string, UnityWebRequest> m_downloaded = new Dictionary<string, UnityWebRequest>();
    bool m_newDownloadsPriority;
    bool m_downloading;

    public static DownloaderMgr GetInstance()
    {
        return m_instance;
    }

    void Awake()
    {
        m_instance = this;
    }

    public void SetNewDownloadsPriority(bool priority)
    {
        m_newDownloadsPriority = priority;
    }

    public bool IsDownloaded(string url)
    {
        return m_downloaded.ContainsKey(url);
    }

    /// <summary>The callback gets the finished request, successful or not.</summary>
    public void Download(string url, Action<UnityWebRequest> callback)
    {
        if (IsDownloaded(url))
        {
            callback(m_downloaded[url]);
            return;
        }

        m_queue.Insert(m_newDownloadsPriority ? 0 : m_queue.Count, new KeyValuePair<string, Action<UnityWebRequest>>(url, callback));

        if (!m_downloading)
        {
            StartCoroutine(DownloadQueue());
        }
    }

    IEnumerator DownloadQueue()
    {
        m_downloading = true;
        while (m_queue.Count > 0)
        {
            var next = m_queue[0];
            m_queue.RemoveAt(0);

            UnityWebRequest request = UnityWebRequest.Get(next.Key);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                m_downloaded[next.Key] = request;
            }
            else
            {
                DebugSystem.LogError("Download", next.Key + ": " + request.error);
            }

            next.Value(request);
        }
        m_downloading = false;
    }
}
