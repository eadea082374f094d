/*
 * Shows one bulb image whose sprite follows the game. During the countdown, the bulb lights on
 * each new whole number and goes dark after a set time. During play, its sprite moves from on to
 * orange to red as the round's remaining fraction falls. It subscribes to the game's countdown and
 * timer events in Awake and unsubscribes in OnDestroy. When isLit is false, which
 * CharadesSetActiveList sets, the bulb shows the off sprite. Both flicker coroutines share
 * m_flickerRoutine, so only one runs at a time. m_flickOff forces the off sprite during each
 * flicker's off half.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CharadesLightbulbController : MonoBehaviour
{
    public Image targetImage;
    public CharadesGame game;
    public bool isLit;
    public Sprite offSprite;
    public Sprite onSprite;
    public Sprite orangeSprite;
    public Sprite redSprite;

    public float countdownFlickerTime = 2f;
    public float countdownFlickerFlashTime = .5f;
    public float countdownFlickerSpeed = .05f;
    public float flickerTime = .05f;
    public float criticalTime = 15f;
    private float m_lastCount;
    private float m_offTime;
    private Coroutine m_flickerRoutine;
    private float m_lastGameTime;
    private bool m_flickOff;

    private void Awake()
    {
        if (null == targetImage)
        {
            targetImage = GetComponent<Image>();
        }

        if (null == game)
        {
            // Falls back to the first CharadesGame in the scene. The subscriptions below
            // dereference game, so a scene without one throws here.
            game = FindObjectOfType<CharadesGame>();
        }

        game.onCountdownChange += OnCountdown;
        game.onGameTimerChange += OnGameTimer;

        // Seeds the last game time with RoundSetting's round length. GetGameTimePercent divides
        // this value by the set data's round length until the first timer event arrives.
        m_lastGameTime = RoundSetting.instance.timePerRound;
    }

    private void OnDestroy()
    {
        game.onCountdownChange -= OnCountdown;
        game.onGameTimerChange -= OnGameTimer;

        targetImage = null;
        game = null;

        offSprite = null;
        onSprite = null;
        orangeSprite = null;
        redSprite = null;
    }

    private void OnCountdown(float value)
    {
        // A new rounded-up whole number turns the bulb on. Within the same number, it goes off
        // after countdownFlickerFlashTime.
        int ceilValue = Mathf.CeilToInt(value);
        if (ceilValue != m_lastCount)
        {
            targetImage.sprite = onSprite;
            m_offTime = Time.time;
        }
        else
        {
            if (Time.time - m_offTime > countdownFlickerFlashTime)
            {
                targetImage.sprite = offSprite;
            }
        }
        m_lastCount = ceilValue;

        // With less than half a unit of countdown left, a flicker lasting countdownFlickerTime
        // starts, unless a flicker is already running.
        if (value < .5f && m_flickerRoutine == null)
        {
            m_flickerRoutine = StartCoroutine(FlickerForTime(countdownFlickerTime));
        }
    }

    private void OnGameTimer(float value)
    {
        // The sprite is picked from m_lastGameTime as it stood before this event. The new value is
        // stored just after.
        float percentValue = GetGameTimePercent();
        targetImage.sprite = GetSpriteForTimePercent(percentValue);

        m_lastGameTime = value;

        // Below criticalTime, the game flicker starts and runs until the fraction reaches 0. If a
        // countdown flicker still holds the handle, the game flicker starts on a later event
        // instead.
        if (value < criticalTime && m_flickerRoutine == null)
        {
            m_flickerRoutine = StartCoroutine(DoFlicker());
        }
    }

    private IEnumerator DoFlicker()
    {
        // The fraction is read again on each half so the lit sprite keeps following the timer.
        // Each cycle takes two flickerTime waits.
        while (GetGameTimePercent() > 0f)
        {
            m_flickOff = true;
            SetTargetSprite(GetSpriteForTimePercent(GetGameTimePercent()));
            yield return new WaitForSeconds(flickerTime);
            m_flickOff = false;
            SetTargetSprite(GetSpriteForTimePercent(GetGameTimePercent()));
            yield return new WaitForSeconds(flickerTime);
        }

        m_flickerRoutine = null;
    }

    private IEnumerator FlickerForTime(float time)
    {
        float startTime = Time.time;
        while (Time.time - startTime < time)
        {
            m_flickOff = true;
            SetTargetSprite(GetSpriteForTimePercent(GetGameTimePercent()));
            yield return new WaitForSeconds(countdownFlickerSpeed);
            m_flickOff = false;
            SetTargetSprite(GetSpriteForTimePercent(GetGameTimePercent()));
            yield return new WaitForSeconds(countdownFlickerSpeed);
        }
        m_flickerRoutine = null;
    }

    /// <summary>
    /// The off checks come before the thresholds. A fraction of 0.6 gives on, 0.4 gives orange, and
    /// 0.2 gives red. Only a NaN fraction reaches the final return.
    /// </summary>
    private Sprite GetSpriteForTimePercent(float value)
    {
        if (!isLit || m_flickOff)
        {
            return offSprite;
        }

        if (value > .5f)
        {
            return onSprite;
        }
        else if (value <= .5f && value > .25f)
        {
            return orangeSprite;
        }
        else if (value <= .25f)
        {
            return redSprite;
        }

        return null;
    }

    private float GetGameTimePercent()
    {
        return m_lastGameTime / game.setData.timePerRound;
    }

    void SetTargetSprite(Sprite nextSprite)
    {
        // The sprite is written only when it changes, so flicker halves that pick the same sprite
        // leave the image alone.
        if (targetImage.sprite != nextSprite)
        {
            targetImage.sprite = nextSprite;
        }
    }
}
