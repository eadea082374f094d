/*
 * Countdown label for the next loot unlock. Each LateUpdate shows either the formatted remaining
 * time with the timer-on object, or the ready text with the timer-off object once the unlock time
 * has passed. Start hides the whole object if the unlock is further away than the cutoff.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LootUnlockTimer : MonoBehaviour
{
    private long m_nextUnlockTime;
    public Text targetText;
    public string readyCopyText = "Play one more round!";
    public GameObject timerOnObject;
    public GameObject timerOffObject;

    // Use this for initialization
    void Start ()
    {
        if(null == targetText)
        {
            targetText = GetComponent<Text>();
        }

        // This is checked once at Start, so a hidden timer does not reappear in this instance as
        // the unlock gets closer.
        if(LootSystemTimer.GetTicksUntilNextUnlock() > Constants.LOOT_REWARD_HIDE_CUTOFF )
        {
            gameObject.SetActive( false );
        }
    }

    private void LateUpdate()
    {
        m_nextUnlockTime = LootSystemTimer.GetNextUnlock();
        // The stored value is used as DateTime ticks of 100 ns and compared with the unbiased
        // clock; a zero or negative delta means the unlock is ready.
        var delta = new DateTime( m_nextUnlockTime ) - UnbiasedTime.Instance.Now();

        if (delta.Ticks > 0)
        {
            var timeStr = TimeFormatter.GetFormattedTimeSpan(delta);
            targetText.text = timeStr;
            targetText.resizeTextForBestFit = false;
            timerOnObject.SetActive( true );
            timerOffObject.SetActive( false );
        }
        else
        {
            targetText.text = readyCopyText;
            // Best fit is on only for the ready text, so its longer copy can shrink to fit.
            targetText.resizeTextForBestFit = true;
            timerOffObject.SetActive( true );
            timerOnObject.SetActive( false );
        }
    }
}
