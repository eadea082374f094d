using UnityEngine;
using System.Collections;

/// <summary>
/// Fades its CanvasGroup in over half a second each time it is enabled.
/// </summary>
public class FadeCanvasGroup : MonoBehaviour
{
    const float FADE_TIME = 0.5f;

    public CanvasGroup canvasGroup;

    void OnEnable()
    {
        StartCoroutine(DoFade());
    }

    IEnumerator DoFade()
    {
        for (float t = 0f; t < FADE_TIME; t += Time.deltaTime)
        {
            canvasGroup.alpha = t / FADE_TIME;
            yield return null;
        }
        canvasGroup.alpha = 1f;
    }
}
