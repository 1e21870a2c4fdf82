using DG.Tweening;
using UnityEngine;

/// <summary>
/// The kids home's small animations.
/// </summary>
public class KidsModeAnimations : MonoBehaviour
{
    public Transform selectImage;

    /// <summary>The selection frame bounces once when a drag ends.</summary>
    public void OnScrollDragStop()
    {
        selectImage.DOScale(1.15f, .1f).OnComplete(() => selectImage.DOScale(1f, .1f));
    }
}
