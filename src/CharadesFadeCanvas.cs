/*
 * Plays the shared screen transition when the game ends. In Awake, it takes the FadeCanvasGroup
 * from this object if none was assigned.
 */
using UnityEngine;

public class CharadesFadeCanvas : GameViewBase
{
    public FadeCanvasGroup fade;

    private void Awake()
    {
        Init();

        if (fade == null)
        {
            fade = GetComponent<FadeCanvasGroup>();
        }
    }

    protected override void Cleanup()
    {
        base.Cleanup();

        fade = null;
    }

    protected override void OnGameEnd()
    {
        base.OnGameEnd();

        UIScreenTransition.instance.Play();
    }
}
