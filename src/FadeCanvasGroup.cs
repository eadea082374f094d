using UnityEngine;
using System.Collections;

/// <summary>
/// Fades its CanvasGroup's alpha from fromAlpha to toAlpha over duration, after delay, each time it
/// is enabled.
/// </summary>
public class FadeCanvasGroup : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public float fromAlpha = 0f;
    public float toAlpha = 1f;
    public float duration = 0.5f;
    public float delay;

    void OnEnable()
    {
        if (null == canvasGroup)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        StartCoroutine(DoFade());
    }

    IEnumerator DoFade()
    {
        canvasGroup.alpha = fromAlpha;
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            canvasGroup.alpha = Mathf.Lerp(fromAlpha, toAlpha, t / duration);
            yield return null;
        }
        canvasGroup.alpha = toAlpha;
    }
}
