/*
 * Plays the new-content popup. A singleton loaded from Resources creates star and activity icons.
 * On Explode, a coroutine throws stars and icons out of the gift, hides the gift, lines the icons
 * up across placeArea, then shrinks the content and destroys the popup through Close. Open and
 * Close keep UIMgr's current popup in step. Each Vector2 setting is a min–max pair passed to
 * Random.Range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using Belsadex.Bravetor.Model;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.Core.Audio;

public class NewContentController : MonoBehaviour
{
    private const string RESOURCE_PREFAB_POPUP = "UI/UI - New Content";

    /// <summary>
    /// Holds the single open popup; Close clears it so the next Open loads a fresh one.
    /// </summary>
    public static NewContentController instance;

    [Header("Content")]
    public GameObject content;

    [Header("Gift")]
    public Animator giftAnimator;

    [Header("Star")]
    public NewContentStar[] starPrefabs;
    public Transform starsParent;
    public RectTransform initialStarPosition;

    [Header("Activity")]
    public NewContentActivity activityPrefab;
    public Transform activitiesParent;
    public RectTransform initialActivityPosition;
    public RectTransform placeArea;

    private List<NewContentStar> stars;
    private List<NewContentActivity> activities;

    public float giftHideDelay = 2f;
    public float hideDelay = 3f;
    public float hideTime = .6f;

    [Header("Star Conf")]
    public int starCount = 30;
    public Vector2 starThrowDelay = new Vector2(0f, .1f);
    public Vector2 starThrowForce = new Vector2(120, 190);
    public Vector2 starThrowAngle = new Vector2(-40, 40);
    public Vector2 starExplosionDelay = new Vector2(1, 1.5f);
    public Vector2 starScale = new Vector2(.4f, 1.25f);
    public Vector2 starAngularVel = new Vector2(-40, 40);
    public Vector2 starDamping = new Vector2(1f, 1f);

    [Header("Activity Conf")]
    public float activitiesStartThrowDelay = 2f;
    public float activitiesStartPlacing = 1f;
    public float activitiesPlaceDelay = .3f;
    public Vector2 activityThrowDelay = new Vector2(.2f, .5f);
    public Vector2 activityThrowForce = new Vector2(120, 190);
    public Vector2 activityThrowAngle = new Vector2(-40, 40);
    public Vector2 activityAngularVel = new Vector2(-40, 40);

    public static void Open(List<ActivityInterface> newActivities)
    {
        // An existing popup is only shown again: the new list is ignored and no enter event is
        // sent.
        if (instance != null)
        {
            instance.gameObject.SetActive(true);
            return;
        }

        var prefab = ResourcesMgr.instance.LoadFromResources<NewContentController>(RESOURCE_PREFAB_POPUP);
        instance = Instantiate(prefab);
        instance.Init(newActivities);

        Events.NewContent.SendNewContentEnter();

        // Set Current Popup
        UIMgr.GetInstance().CurrentPopup = UIPopupName.NewContent;
    }

    public static void Close()
    {
        // ClosePopup runs even when no popup exists.
        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }

        // Set Current Popup
        UIMgr.GetInstance().ClosePopup();
    }

    #region [CONTROLLER]

    public void Init(List<ActivityInterface> newActivities)
    {
        // The scene's main camera must exist when Init runs.
        GetComponent<Canvas>().worldCamera = Camera.main;

        stars = new List<NewContentStar>();

        for (int i = 0; i < starCount; i++)
        {
            stars.Add(CreateStar());
        }

        activities = new List<NewContentActivity>();

        // One icon per new activity in list order, which is also the order they are placed from
        // left to right.
        for (int i = 0; i < newActivities.Count; i++)
        {
            activities.Add(CreateActivity(newActivities[i]));
        }
    }

    public void OpenGift()
    {
        giftAnimator.SetTrigger("Open");

        AudioEngine.Sound("NewContent/Boxshake").SetFormat(AudioFormat.mp3).Play(false);
    }

    public void Explode()
    {
        AudioEngine.Sound("NewContent/OpenGift").SetFormat(AudioFormat.wav).Play(false);
        StartCoroutine(Throw());
    }

    private IEnumerator Throw()
    {
        // Stars are not awaited; the sequence waits only on the activity throws, which begin after
        // activitiesStartThrowDelay.
        StartCoroutine(ThrowStars());
        yield return StartCoroutine(ThrowActivities());
        yield return new WaitForSeconds(giftHideDelay);
        giftAnimator.SetTrigger("Hide");
        // Icons are placed after the gift's hide trigger, then hideDelay passes before everything
        // shrinks away.
        yield return StartCoroutine(PlaceActivities());
        yield return new WaitForSeconds(hideDelay);
        HideAll();
    }

    private IEnumerator ThrowStars()
    {
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].Throw(starThrowAngle, starThrowForce, starAngularVel, starExplosionDelay, starDamping);
            // Each wait is random within starThrowDelay, so with the defaults a star leaves every
            // 0 to 0.1 seconds.
            yield return new WaitForSeconds(Random.Range(starThrowDelay.x, starThrowDelay.y));
        }
    }

    private IEnumerator ThrowActivities()
    {
        yield return new WaitForSeconds(activitiesStartThrowDelay);
        for (int i = 0; i < activities.Count; i++)
        {
            activities[i].Throw(activityThrowAngle, activityThrowForce, activityAngularVel);
            yield return new WaitForSeconds(Random.Range(activityThrowDelay.x, activityThrowDelay.y));
        }
    }

    private IEnumerator PlaceActivities()
    {
        // Splits the area into Count + 1 gaps so icons sit evenly with margins; width 800 and
        // three icons give 200, with x at 200, 400 and 600 from the left edge.
        float partialWidth = placeArea.rect.size.x / (activities.Count + 1);
        yield return new WaitForSeconds(activitiesStartPlacing);
        for (int i = 0; i < activities.Count; i++)
        {
            // rect.position.x is the left edge relative to the pivot, e.g. -400 for a centred
            // 800-wide rect, which gives -200, 0 and 200.
            Vector2 pos = new Vector2(partialWidth * (i + 1) + placeArea.rect.position.x, placeArea.anchoredPosition.y);
            activities[i].Place(pos);
            AudioEngine.Sound("NewContent/ActivityPop").SetFormat(AudioFormat.mp3).Play(false);
            yield return new WaitForSeconds(activitiesPlaceDelay);
        }
    }

    private void HideAll()
    {
        AudioEngine.Sound("NewContent/Implosion").SetFormat(AudioFormat.mp3).Play(false);
        // OnHideComplete destroys the popup once the shrink finishes, so nothing may use this
        // instance afterwards.
        content.transform.DOScale(0f, hideTime).SetEase(Ease.InBack).OnComplete(OnHideComplete);
    }

    private void OnHideComplete()
    {
        Close();
    }

    #endregion

    #region [CREATION]

    private NewContentStar CreateStar()
    {
        // Random.Range with ints excludes the upper bound, so every prefab index can be picked.
        NewContentStar star = Instantiate(starPrefabs[Random.Range(0, starPrefabs.Length)]);
        star.Setup(starsParent, initialStarPosition, starScale);
        return star;
    }

    private NewContentActivity CreateActivity(ActivityInterface activity)
    {
        NewContentActivity icon = Instantiate(activityPrefab);
        icon.Setup(activitiesParent, initialActivityPosition, activity);
        return icon;
    }

    #endregion
}
