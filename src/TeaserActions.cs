/*
 * Forwards back and button presses to the assigned TeaserMgr.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeaserActions : MonoBehaviour
{
    public TeaserMgr _mgr;

    public void OnBackPressed()
    {
        _mgr.OnBackPressed();
    }

    public void OnButtonPressed()
    {
        _mgr.OnButtonPressed();
    }
}
