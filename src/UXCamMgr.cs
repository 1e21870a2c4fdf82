/// <summary>
/// The session recorder: sensitive mode hides the screen from the recording.
/// </summary>
public class UXCamMgr
{
    static UXCamMgr m_instance;

    public static UXCamMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new UXCamMgr();
        }
        return m_instance;
    }

    public void EnableSensitiveMode()
    {
        UXCam.OccludeSensitiveScreen(true);
    }

    public void DisableSensitiveMode()
    {
        UXCam.OccludeSensitiveScreen(false);
    }
}
