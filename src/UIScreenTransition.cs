using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using M8;

/// <summary>
/// Full-screen flash between screens: the image fades in, holds, then fades out and is hidden.
/// </summary>
public class UIScreenTransition : SingletonBehaviour<UIScreenTransition>
{
    public Image image;
    public float fadeInTime = 0.25f;
    public float holdTime = 0.25f;
    public float fadeOutTime = 0.25f;

    private Color m_defaultColor;

    protected override void OnInstanceInit()
    {
        if (null == image)
        {
            image = GetComponent<Image>();
        }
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
        yield return StartCoroutine(Fade(color, 0f, 1f, fadeInTime));
        yield return new WaitForSeconds(holdTime);
        yield return StartCoroutine(Fade(color, 1f, 0f, fadeOutTime));
        image.enabled = false;
    }

    IEnumerator Fade(Color color, float from, float to, float time)
    {
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(from, to, t / time);
            image.color = color;
            yield return null;
        }
        color.a = to;
        image.color = color;
    }
}
