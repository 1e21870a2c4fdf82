/*
 * Shows a skip button while the tutorial runs and stops the tutorial when the button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class KidsModeTutorial : MonoBehaviour
{
    [Header("Scripts")]
    public KidsModeController controller;

    public Button skipButton;

    void Awake()
    {
        skipButton.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        TutorialMgr.GetInstance().OnFinish -= HideSkipButton;
    }

    public void ON_CLICK_SKIP()
    {
        SkipTutorial();
    }

    /// <summary>
    /// Listens for TutorialMgr finishing so the button also hides on a natural end; OnDestroy
    /// removes that listener from the shared manager.
    /// </summary>
    public void StartTutorial()
    {
        TutorialMgr.GetInstance().StartTutorial();
        TutorialMgr.GetInstance().OnFinish += HideSkipButton;
        ShowSkipButton();
    }

    void SkipTutorial()
    {
        TutorialMgr.GetInstance().StopTutorial();
        HideSkipButton();
    }

    void ShowSkipButton()
    {
        skipButton.gameObject.SetActive(true);
    }

    void HideSkipButton()
    {
        skipButton.gameObject.SetActive(false);
    }
}
