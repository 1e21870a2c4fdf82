/*
 * Fades the small-screen and preview canvas groups together with DOTween, as the controller does
 * on each selection change.
 */
using UnityEngine;
using DG.Tweening;

public class KidsModeView : MonoBehaviour
{
    public KidsModeController controller;

    [Header("Canvas Groups")]
    public CanvasGroup canvasSmallScreen;
    public CanvasGroup previewCanvasBackground;
    public CanvasGroup previewCanvasForeground;

    public void DoMouthElementsFade(float value, float time)
    {
        const string TWEEN_ID = "MouthElements";
        // Killing tweens by the shared id first stops any fade in progress, so a new fade does not
        // compete with it.
        DG.Tweening.DOTween.Kill(TWEEN_ID);

        canvasSmallScreen
            .DOFade(value, time)
            .SetId(TWEEN_ID);

        previewCanvasBackground
            .DOFade(value, time)
            .SetId(TWEEN_ID);

        previewCanvasForeground
            .DOFade(value, time)
            .SetId(TWEEN_ID);
    }
}
