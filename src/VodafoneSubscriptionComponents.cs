using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The carrier screen's labels and badges, one of each per option.
/// </summary>
public class VodafoneSubscriptionComponents : MonoBehaviour
{
    public Text[] prices;
    public Text[] time_totals;
    public Text[] buttonTexts;
    public Image[] trials;
}
