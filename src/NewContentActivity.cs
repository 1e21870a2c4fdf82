/*
 * An icon for one newly unlocked activity: Setup positions and hides it, Throw flings it upward
 * with a physics impulse, FixedUpdate hides it once it falls fast, and Place later sets it in
 * place with a scale-and-spin tween.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using Belsadex.Bravetor.Model;
using Belsadex.Bravetor.Analytics;

public class NewContentActivity : MonoBehaviour
{
    /// <summary>
    /// Downward speed past which the icon counts as fallen away.
    /// </summary>
    private const float VELOCITY_TO_DESTROY = -30f;

    [Header("Lazy loading")]
    public LazyloadingComponent lazyLoading;
    public Image lazyIcon;

    private Rigidbody2D m_rigidbody2D;
    private RectTransform m_rectTransform;

    private ActivityInterface m_activity;

    public void Setup(Transform parent, RectTransform startArea, ActivityInterface activity)
    {
        m_rigidbody2D = GetComponent<Rigidbody2D>();
        m_rectTransform = GetComponent<RectTransform>();

        m_activity = activity;

        transform.SetParent(parent, false);

        float width = startArea.sizeDelta.x / 2;
        // Offsets x by up to a quarter of the start area's width on either side of its centre; a
        // 400-wide area gives width 200 and offsets in -100..100.
        Vector2 pos = new Vector2(startArea.anchoredPosition.x + Random.Range(-width / 2f, width / 2f), startArea.anchoredPosition.y);
        m_rectTransform.anchoredPosition = pos;

        lazyLoading.Setup(activity.IconURL, lazyIcon);
        lazyLoading.Load();

        // Hidden until Throw or Place activates it.
        gameObject.SetActive(false);
    }

    public void Throw(Vector2 throwAngleRange, Vector2 forceRange, Vector2 angularVelocityRange)
    {
        gameObject.SetActive(true);

        // Adding 90 makes 0 point straight up, so the default -40..40 range throws between 50 and
        // 130 degrees.
        float angle = Random.Range(throwAngleRange.x, throwAngleRange.y) + 90;
        Vector2 direction = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));

        m_rigidbody2D.isKinematic = false;
        m_rigidbody2D.AddForce(direction * Random.Range(forceRange.x, forceRange.y), ForceMode2D.Impulse);
        m_rigidbody2D.angularVelocity = Random.Range(angularVelocityRange.x, angularVelocityRange.y);
    }

    public void Place(Vector2 pos)
    {
        // Kinematic stops physics from moving the icon while it scales and spins in place, and the
        // throw's velocity and spin are dropped so that it does not drift.
        m_rigidbody2D.isKinematic = true;
        m_rigidbody2D.velocity = Vector2.zero;
        m_rigidbody2D.angularVelocity = 0;
        gameObject.SetActive(true);

        m_rectTransform.anchoredPosition = pos;
        m_rectTransform.localEulerAngles = Vector3.zero;
        m_rectTransform.localScale = Vector3.zero;

        m_rectTransform.DOScale(1f, 0.75f).SetEase(Ease.OutBack);
        // 1440 degrees is four full turns; FastBeyond360 keeps all of them instead of taking the
        // shortest path.
        m_rectTransform.DORotate(new Vector3(0, 0, 1440), 0.75f, RotateMode.FastBeyond360).SetEase(Ease.OutSine);
    }

	private void FixedUpdate()
	{
        // Placed icons are kinematic with zero velocity, so this hides only thrown ones.
        if(m_rigidbody2D.velocity.y < VELOCITY_TO_DESTROY)
        {
            gameObject.SetActive(false);
        }
	}
}
