using UnityEngine;

/// <summary>
/// Loads assets from the game's Resources.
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

    public T LoadFromResources<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}
