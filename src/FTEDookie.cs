/*
 * Speech-bubble screen that steps through an array of quotes and transitions out after the last
 * one. Show transitions in. Quotes advance through AdvanceQuote from a timer, the advance button,
 * or both. Once past the end, the screen transitions out and reports analyticsEventString if one
 * was set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FTEDookie : UITransitionScreen {
    public string[] quotes;

    public Animation textAnim;
    public string textBubbleAnimString;

    public int currIndex;

    public Text targetText;

    public float autoAdvanceTime;

    public bool doAutoAdvance;

    public bool allowButtonAdvance;

    public bool useDookieSFXOnAdvance;

    public AudioClip wordBubbleSFX;
    public AudioClip dookieSFX;

    public GameObject advanceButton;
    public Text advanceButtonText;

    [HideInInspector]
    public string analyticsEventString;

    public override void Show()
    {
        base.Show();
        TransitionIn();
    }

    public void ShowAdvanceButton(string p_text = "")
    {
        advanceButtonText.text = p_text;
        advanceButton.SetActive(true);
    }

    public void StartAutoAdvance()
    {
        CancelInvoke();
        Invoke("AdvanceQuote", autoAdvanceTime);
    }

    public void SetQuotes(string[] p_quotes)
    {
        if (null != p_quotes && p_quotes.Length > 0)
        {
            quotes = p_quotes;
            targetText.text = quotes[0];
            // The first quote is shown right away, so the index points at the next one; a null or
            // empty array keeps the current quotes.
            currIndex = 1;
        }
    }

    public void OnButtonPress()
    {
        // Once every quote has been shown, the button always works, so the screen can still be
        // closed when button advance is off.
        if (allowButtonAdvance || currIndex >= quotes.Length)
        {
            CancelInvoke();
            AdvanceQuote();
        }
    }

    void AdvanceQuote()
    {
        // With three quotes, SetQuotes shows index 0 and later advances show 1 and 2; the next
        // call finds index 3 and closes the screen.
        if (currIndex >= quotes.Length)
        {
            // Only an idle screen starts the out transition, so extra presses during a transition
            // do nothing.
            if (m_transitionState == TransitionState.Idle)
            {
                TransitionOut();

                if (!string.IsNullOrEmpty(analyticsEventString))
                {
                    AnalyticsManager.instance.TrackEvent(analyticsEventString);
                    AnalyticsManager.instance.TrackUserFlow(analyticsEventString);
                }
                else
                {
                    Debug.Log("FTE Dookie has no analytics event string");
                }
            }

            return;
        }

        targetText.text = quotes[currIndex];
        currIndex++;
        if (string.IsNullOrEmpty(textBubbleAnimString))
            textAnim.Play();
        else
            textAnim.Play(textBubbleAnimString);

        SoundManager.instance.PlaySound(wordBubbleSFX);
        if (useDookieSFXOnAdvance)
            SoundManager.instance.PlaySound(dookieSFX);

        if (doAutoAdvance)
        {
            CancelInvoke();
            Invoke("AdvanceQuote", autoAdvanceTime);
        }
    }

    public override void OnBack()
    {
        TransitionOut();
    }

    public override void ScreenBack()
    {
        base.OnBack();
        RemoveSelf();
    }
}
