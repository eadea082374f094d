/*
 * Lights a row of bulbs based on each float update, taken as a fraction of the set's round length.
 */
using UnityEngine;

public class CharadesSetActiveList : GameViewBase
{
    public CharadesLightbulbController[] images;

    public bool reverse;

    void Awake()
    {
        Init();
    }

    protected override void Cleanup()
    {
        base.Cleanup();

        images = null;
    }

    protected override void OnFloatChange(float value)
    {
        base.OnFloatChange(value);

        float timePercent = value / charadesGame.setData.timePerRound;

        for (int i = 0; i < images.Length; i++)
        {
            // A bulb is lit when its position exceeds the fraction. With four bulbs and a fraction
            // of 0.6, only the bulb at 0.75 is lit. With reverse, the bulbs are compared against
            // 0.4, so the bulbs at 0.5 and 0.75 are lit.
            float itemPercent = (float)i / images.Length;
            bool lit = itemPercent > (reverse ? (1f - timePercent) : timePercent);
            images[i].isLit = lit;
        }
    }
}
