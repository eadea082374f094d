using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using M8;

/// <summary>
/// Full-screen flash between screens: the image fades in, holds, then fades out and is hidden, a
/// quarter second each.
/// </summary>
public class UIScreenTransition : SingletonBehaviour<UIScreenTransition>
{
    const float STEP_TIME = 0.25f;

    public Image image;

    private Color m_defaultColor;

    protected override void OnInstanceInit()
    {
        m_defaultColor = image.color;
        image.enabled = false;
    }

    /// <summary>
    /// Plays the flash in the given colour, or in the image's own colour by default.
    /// </summary>
    public void Play(Color color = default(Color))
    {
        StopAllCoroutines();
        StartCoroutine(DoPlay(color == default(Color) ? m_defaultColor : color));
    }

    IEnumerator DoPlay(Color color)
    {
        image.enabled = true;
        yield return StartCoroutine(Fade(color, 0f, 1f));
        yield return new WaitForSeconds(STEP_TIME);
        yield return StartCoroutine(Fade(color, 1f, 0f));
        image.enabled = false;
    }

    IEnumerator Fade(Color color, float from, float to)
    {
        for (float t = 0f; t < STEP_TIME; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(from, to, t / STEP_TIME);
            image.color = color;
            yield return null;
        }
        color.a = to;
        image.color = color;
    }
}
