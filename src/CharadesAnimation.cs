/*
 * Each float update from the base view moves a named animation state to a point in the round, so
 * the animation works as a progress display instead of playing on its own.
 */
using UnityEngine;

public class CharadesAnimation : GameViewBase
{
    public Animation anim;

    public string stateName;

    public bool reverse = false;

    void Awake()
    {
        if (gameObject.activeInHierarchy)
        {
            Init();
        }

        if (null == anim)
        {
            anim = GetComponent<Animation>();
        }
    }

    protected override void Cleanup()
    {
        base.Cleanup();

        anim = null;
    }

    protected override void OnFloatChange(float value)
    {
        base.OnFloatChange(value);

        // The value is divided by the round length: with a round of 60 and a value of 15, the
        // state sits at 0.25, or at 0.75 when reverse is set.
        float timePercent = value / RoundSetting.instance.timePerRound;
        anim[stateName].normalizedTime = reverse ? (1f - timePercent) : timePercent;

        anim[stateName].weight = 0.01f;
        anim[stateName].speed = 0.01f;
        anim[stateName].enabled = true;

        // Sample applies the state's pose at the normalized time that was just set.
        anim.Sample();
    }
}
