/*
 * Moves a spline walker in step with a game float event, as a fraction of the round time.
 */
using UnityEngine;

public class CharadesSplineWalker : GameViewBase
{
    public SplineWalker splineWalker;
    public bool reverse;

    void Awake()
    {
        if (null == splineWalker)
        {
            splineWalker = GetComponent<SplineWalker>();
        }

        base.Init();
    }

    protected override void OnFloatChange(float value)
    {
        // Example: value 30 with timePerRound 60 gives 0.5; with reverse, 0.2 becomes 0.8.
        float percentage = value / RoundSetting.instance.timePerRound;
        base.OnFloatChange(value);
        splineWalker.SetToPercent(reverse ? 1f - percentage : percentage);
    }
}
