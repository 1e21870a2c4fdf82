/*
 * Holds the canvas the controller toggles, plus one sprite reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionComponents : MonoBehaviour 
{
    public Canvas canvas;

    [Header("Images")]
    public Sprite qualityContent;
}
