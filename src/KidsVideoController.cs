using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The home's video: small on the home or full screen, with the time played since it was changed.
/// </summary>
public class KidsVideoController : MonoBehaviour
{
    const float FULL_SCREEN_SCALE = 2.5f;

    public VideoPlayer player;
    public Button screen;

    /// <summary>A clip that does not loop reached its end.</summary>
    public event Action OnEnd;

    bool m_fullScreen;
    float m_playTime;
    float m_smallScreenPlayTime;

    void Awake()
    {
        player.loopPointReached += OnLoopPointReached;
    }

    void Update()
    {
        if (player.isPlaying)
        {
            m_playTime += Time.deltaTime;
            m_smallScreenPlayTime += m_fullScreen ? 0 : Time.deltaTime;
        }
    }

    void OnLoopPointReached(VideoPlayer source)
    {
        if (!player.isLooping)
        {
            ActivityPlaylistMgr.GetInstance().SetCompleted();
            OnEnd?.Invoke();
        }
    }

    public void ChangeVideo(string path, bool loop = false)
    {
        player.Stop();
        player.url = path;
        player.isLooping = loop;
        player.Play();
        m_playTime = m_smallScreenPlayTime = 0;
        SetAllowInput(true);
    }

    /// <summary>fromInput: the user, not the code, asked for it.</summary>
    public void Play(bool fromInput = false)
    {
        player.Play();
    }

    public void Pause()
    {
        player.Pause();
    }

    public void Stop()
    {
        player.Stop();
    }

    public void Show()
    {
        screen.gameObject.SetActive(true);
    }

    public void Hide()
    {
        screen.gameObject.SetActive(false);
    }

    public bool IsVisible()
    {
        return screen.gameObject.activeSelf;
    }

    public bool IsFullScreen()
    {
        return m_fullScreen;
    }

    public void ToggleScreenMode()
    {
        if (m_fullScreen)
        {
            ExitFullScreen(.25f);
        }
        else
        {
            m_fullScreen = true;
            screen.transform.DOScale(FULL_SCREEN_SCALE, .25f);
        }
    }

    public void ExitFullScreen(float time)
    {
        m_fullScreen = false;
        screen.transform.DOScale(1f, time);
    }

    /// <summary>Whether a tap on the video toggles the screen mode.</summary>
    public void SetAllowInput(bool allow)
    {
        screen.interactable = allow;
    }

    public float GetAccumulatedPlayTime()
    {
        return m_playTime;
    }

    public float GetAccumSmallscreenPlayTime()
    {
        return m_smallScreenPlayTime;
    }
}
