/*
 * Keeps a running flag in memory and a done flag in PlayerPrefs. A tween on a local counter serves
 * only as a timer that calls StopTutorial when it completes.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The home's tutorial, shown once per install: it ends by itself after its length, or when stopped.
/// </summary>
public class TutorialMgr
{
    const string TUTORIAL_DONE = "TutorialDone";
    const string TWEEN_ID = "Tutorial";
    const float TUTORIAL_LENGTH = 20f;

    static TutorialMgr m_instance;

    public event Action OnFinish;

    bool m_running;

    public static TutorialMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new TutorialMgr();
        }
        return m_instance;
    }

    public bool HasToShowTutorial()
    {
        // An unset key reads as 0, so the tutorial shows until StopTutorial stores 1.
        return PlayerPrefs.GetInt(TUTORIAL_DONE) == 0;
    }

    public bool IsTutorialRunning()
    {
        return m_running;
    }

    public void StartTutorial()
    {
        m_running = true;
        float seconds = TUTORIAL_LENGTH;
        DOTween.To(() => seconds, x => seconds = x, 0, seconds).SetId(TWEEN_ID).OnComplete(StopTutorial);
    }

    public void StopTutorial()
    {
        // Killing the tween by its id stops the timer from calling StopTutorial again after a
        // manual stop.
        DOTween.Kill(TWEEN_ID);
        m_running = false;
        PlayerPrefs.SetInt(TUTORIAL_DONE, 1);
        OnFinish?.Invoke();
    }
}
