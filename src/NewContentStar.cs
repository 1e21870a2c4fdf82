/*
 * Setup places, scales and hides a star. Throw later shows it and launches it as a 2D physics body
 * with random drag, impulse and spin. It then starts a coroutine that hides the star again.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A star of the gift popup. It starts hidden, is thrown by physics like the activity icons, then
/// vanishes after a random delay.
/// </summary>
public class NewContentStar : MonoBehaviour
{
    public void Setup(Transform parent, RectTransform startArea, Vector2 scaleRange)
    {
        transform.SetParent(parent, false);

        // Only the middle half of the area's width is used. For example, a 400-wide area gives
        // width 200 and offsets within ±100 of its anchored x.
        float width = startArea.sizeDelta.x / 2;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(startArea.anchoredPosition.x + Random.Range(-width / 2f, width / 2f), startArea.anchoredPosition.y);
        transform.localScale = Vector3.one * Random.Range(scaleRange.x, scaleRange.y);

        gameObject.SetActive(false);
    }

    public void Throw(Vector2 throwAngleRange, Vector2 forceRange, Vector2 angularVelocityRange, Vector2 explosionDelay, Vector2 damping)
    {
        gameObject.SetActive(true);

        // Adding 90 makes an angle of 0 point straight up, so the throw range is measured from
        // vertical.
        float angle = (Random.Range(throwAngleRange.x, throwAngleRange.y) + 90) * Mathf.Deg2Rad;
        Rigidbody2D body = GetComponent<Rigidbody2D>();
        body.isKinematic = false;
        body.drag = Random.Range(damping.x, damping.y);
        body.AddForce(new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * Random.Range(forceRange.x, forceRange.y), ForceMode2D.Impulse);
        body.angularVelocity = Random.Range(angularVelocityRange.x, angularVelocityRange.y);

        StartCoroutine(Vanish(Random.Range(explosionDelay.x, explosionDelay.y)));
    }

    IEnumerator Vanish(float delay)
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);
    }
}
