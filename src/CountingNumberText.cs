using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts its Text from the number shown to the target number over half a second; it starts
/// at 0 each time it is enabled.
/// </summary>
public class CountingNumberText : MonoBehaviour
{
    const float COUNT_TIME = 0.5f;

    public Text text;

    private float m_from;
    private float m_current;
    private int m_target;
    private float m_elapsed;

    void OnEnable()
    {
        m_from = m_current = m_target = 0;
        text.text = "0";
    }

    public void SetTargetNumber(int target)
    {
        m_from = m_current;
        m_target = target;
        m_elapsed = 0f;
    }

    void Update()
    {
        if (m_current == m_target)
        {
            return;
        }

        m_elapsed += Time.deltaTime;
        m_current = m_elapsed >= COUNT_TIME ? m_target : Mathf.Lerp(m_from, m_target, m_elapsed / COUNT_TIME);
        text.text = Mathf.RoundToInt(m_current).ToString();
    }
}
