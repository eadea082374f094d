/*
 * Flashes a target image off and on each time a countdown value from the base view crosses a whole
 * number. It also runs one short, fast flicker once the value drops below a cutoff. The per-number
 * flash compares the rounded-up value with the previous one and times the off period with
 * Time.time. The flicker is a coroutine that alternates the two sprites.
 */
using UnityEngine;
using System.Collections;

public class CharadesFlashOnCountdown : GameViewBase
{
    public float waitTime = .5f;
    public UnityEngine.UI.Image targetImage;
    public Sprite onSprite;
    public Sprite offSprite;
    private int m_lastCount;
    private float m_offTime;
    public float flickerCutoff = 15;
    public float flickerTime = 1f;
    public float flickerFastTime = .05f;
    private Coroutine m_flickerRoutine;

    public bool doFlickerPerSecond = true;

    void Awake()
    {
        Init();

        if (null == targetImage)
        {
            targetImage = GetComponent<UnityEngine.UI.Image>();
        }
    }

    protected override void Cleanup()
    {
        base.Cleanup();

        targetImage = null;
        onSprite = null;
        offSprite = null;
    }

    protected override void OnFloatChange(float value)
    {
        base.OnFloatChange(value);

        if (doFlickerPerSecond)
        {
            // Rounding up gives 5 for every value from 4.01 to 5. The image goes off when the
            // rounded value changes, and it comes back on at the first update after waitTime has
            // passed within that number.
            int ceilValue = Mathf.CeilToInt(value);
            if (ceilValue != m_lastCount)
            {
                targetImage.sprite = offSprite;
                m_offTime = Time.time;
            }
            else
            {
                if (Time.time - m_offTime > waitTime)
                {
                    targetImage.sprite = onSprite;
                }
            }
            m_lastCount = ceilValue;
        }

        // This handle is only ever assigned, so the flicker starts once per instance: the first
        // time the value is below flickerCutoff.
        if (value < flickerCutoff && m_flickerRoutine == null)
        {
            m_flickerRoutine = StartCoroutine(DoFlicker());
        }
    }

    private IEnumerator DoFlicker()
    {
        float startTime = Time.time;
        // Each pass waits flickerFastTime twice. With the defaults of 1 and 0.05, it loops about
        // ten times and then leaves the on sprite showing.
        while (Time.time - startTime < flickerTime)
        {
            targetImage.sprite = offSprite;
            yield return new WaitForSeconds(flickerFastTime);
            targetImage.sprite = onSprite;
            yield return new WaitForSeconds(flickerFastTime);
        }
        targetImage.sprite = onSprite;
    }
}
