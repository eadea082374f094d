using UnityEngine;

public class CharadesPlayPitchSound : GameViewBase
{
    public UIPlaySound playSound;

    public float pitchChange = .05f;

    public int minValueForIncrease = 3;

    void Awake()
    {
        Init();

        if (null == playSound)
        {
            playSound = GetComponent<UIPlaySound>();
        }
    }

    protected override void Cleanup()
    {
        base.Cleanup();

        playSound = null;
    }

    protected override void OnIntChange(int value)
    {
        base.OnIntChange(value);

        if (value >= minValueForIncrease)
        {
            value -= minValueForIncrease;

            // From the minimum to two steps above it, the pitch is 1 + pitchChange. From there each
            // step adds pitchChange. For example, with a minimum of 3 and a change of 0.05, value
            // 6 gives 1.1.
            float pitch = 1f + (value > 1 ? (value - 1) : 1) * pitchChange;
            playSound.pitch = pitch;
        }
    }
}
