using System;
using UnityEngine;

/// <summary>
/// Whether the game is online. It follows the device's reachability every frame, and the code may
/// set it too; each change raises OnEnterOffline or OnEnterOnline.
/// </summary>
public class NetworkMgr : MonoBehaviour
{
    public static event Action OnEnterOffline;
    public static event Action OnEnterOnline;

    static NetworkMgr m_instance;

    bool m_connected;
    bool m_reachable;

    public static NetworkMgr GetInstance()
    {
        return m_instance;
    }

    void Awake()
    {
        m_instance = this;
        m_reachable = m_connected = IsReachable();
    }

    void Update()
    {
        if (IsReachable() != m_reachable)
        {
            m_reachable = !m_reachable;
            SetInternetConnection(m_reachable);
        }
    }

    bool IsReachable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public bool HasInternetConnection()
    {
        return m_connected;
    }

    public void SetInternetConnection(bool connected)
    {
        if (connected == m_connected)
        {
            return;
        }

        m_connected = connected;

        if (connected)
        {
            OnEnterOnline?.Invoke();
        }
        else
        {
            OnEnterOffline?.Invoke();
        }
    }
}
