/*
 * Fills a set of UI image segments from the game timer and tints them green, yellow or red by how
 * much of the round is left. Each segment covers its own start-to-end part of the remaining-time
 * fraction. The component subscribes to the game's timer event in Awake and unsubscribes in
 * OnDestroy. In debug mode, Update feeds debugValue in every frame, and a coroutine can sweep the
 * value down over ten seconds.
 */
using System;
using System.Collections;
using UnityEngine;

using Image = UnityEngine.UI.Image;

public class CharadesComboSlider : MonoBehaviour
{
    [Serializable]
    public struct ComboSliderData
    {
        public Image slider;
        [Range(0, 1)]
        public float startPercent;
        [Range(0, 1)]
        public float endPercent;
        public bool isCorner;
    }

    public ComboSliderData[] sliders;

    public Sprite greenSprite;
    public Sprite yellowSprite;
    public Sprite redSprite;

    public Sprite greenCornerSprite;
    public Sprite yellowCornerSprite;
    public Sprite redCornerSprite;

    public CharadesGame game;

    public bool isDebug;
    public bool debugTimer;
    private bool m_debugTimer;
    [Range(0, 1)]
    public float debugValue;

    private void Awake()
    {
        game.onGameTimerChange += OnGameTimer;
    }

    private void OnDestroy()
    {
        game.onGameTimerChange -= OnGameTimer;
    }

    void Update()
    {
        if (isDebug)
        {
            OnGameTimer(debugValue);

            // The sweep starts only on the frame when debugTimer turns on, because m_debugTimer
            // holds the previous frame's value.
            if (!m_debugTimer && debugTimer)
            {
                StartCoroutine(DebugTimer());
            }

            m_debugTimer = debugTimer;
        }
    }

    IEnumerator DebugTimer()
    {
        float startTime = Time.time;
        // The loop runs for ten seconds, going from 1 toward 0. At 4 seconds in, the fraction is
        // (10 - 4) / 10 = 0.6.
        while (Time.time - 10 < startTime)
        {
            float percent = (10 - (Time.time - startTime)) / 10;
            OnGameTimer(percent);
            yield return null;
        }
    }

    private void OnGameTimer(float value)
    {
        float gameTimePercent = isDebug ? value : GetGameTimePercent(value);

        if (!isDebug)
        {
            // Copies the live fraction into debugValue, which is the value Update feeds back once
            // debug mode is turned on.
            debugValue = gameTimePercent;
        }
        
        for (int i = 0; i < sliders.Length; i++)
        {
            ComboSliderData data = sliders[i];

            // Maps the whole-timer fraction into this segment's range. For a segment from 0.25 to
            // 0.5, a fraction of 0.375 gives 0.5. Fractions outside the range give values below 0
            // or above 1, which the image fill clamps.
            float normalizedPercent = (gameTimePercent - data.startPercent) / (data.endPercent - data.startPercent);
            data.slider.fillAmount = normalizedPercent;

            // Thresholds: above 0.5 is green, above 0.25 is yellow, and 0.25 or below is red, so
            // 0.3 gives yellow. Corner segments use the corner variants.
            if (gameTimePercent > .5f)
            {
                SetSprite(data, data.isCorner ? greenCornerSprite : greenSprite);
            }
            else if (gameTimePercent <= .5f && gameTimePercent > .25f)
            {
                SetSprite(data, data.isCorner ? yellowCornerSprite : yellowSprite);
            }
            else if (gameTimePercent <= .25f)
            {
                SetSprite(data, data.isCorner ? redCornerSprite : redSprite);
            }
        }
    }

    private void SetSprite(ComboSliderData data, Sprite sprite)
    {
        // The data struct is passed by value, but its slider field is a reference, so this call
        // changes the image itself. The sprite is written only when it differs.
        if (data.slider.sprite != sprite)
        {
            data.slider.sprite = sprite;
        }
    }

    private float GetGameTimePercent(float value)
    {
        // Turns the timer value into a fraction of the round length taken from the game's set
        // data.
        return value / game.setData.timePerRound;
    }
}
