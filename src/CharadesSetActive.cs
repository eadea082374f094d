/*
 * Shows or hides a target object depending on whether a float update is below cutoffValue,
 * inverted by reverse. With onlyOnce set, the target changes at most one time.
 */
using UnityEngine;

public class CharadesSetActive : GameViewBase
{
    public GameObject target;

    public float cutoffValue;

    public bool reverse;

    public bool onlyOnce;
    private bool m_triggered;

    void Awake()
    {
        Init();

        if (null == target)
        {
            target = gameObject;
        }
    }

    protected override void Cleanup()
    {
        base.Cleanup();

        target = null;
    }

    protected override void OnFloatChange(float value)
    {
        base.OnFloatChange(value);

        // With a cutoff of 10, a value of 8 shows the target, and reverse hides it instead. Only
        // an actual state change sets m_triggered, so updates that change nothing don't use up
        // onlyOnce.
        bool cutoff = cutoffValue > value;
        bool enableValue = reverse ? !cutoff : cutoff;
        if (enableValue != target.activeSelf)
        {
            if (onlyOnce && m_triggered)
            {
                return;
            }
            m_triggered = true;
            target.SetActive(enableValue);
        }
    }
}
