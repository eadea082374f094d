/*
 * Sets an image's fill from each float update as a fraction of the round length. With onlyRefresh
 * set, it only writes the existing fill back through the setter.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharadesFillRect : GameViewBase
{
    public Image image;

    public bool reverse;

    public bool onlyRefresh;

    void Awake()
    {
        Init();

        if (null == image)
        {
            image = GetComponent<Image>();
        }
    }

    protected override void Cleanup()
    {
        base.Cleanup();

        image = null;
    }

    protected override void OnFloatChange(float value)
    {
        base.OnFloatChange(value);

        if (onlyRefresh)
        {
            // Setting the fill to 1 and then back to its old value leaves the amount unchanged,
            // but it passes through the setter twice.
            float prevFill = image.fillAmount;
            image.fillAmount = 1f;
            image.fillAmount = prevFill;
        }
        else
        {
            // With a round length of 60 and a value of 45, the fill is 0.75, or 0.25 with reverse.
            float timePercent = value / RoundSetting.instance.timePerRound;
            image.fillAmount = (reverse ? (1f - timePercent) : timePercent);
        }
    }
}
