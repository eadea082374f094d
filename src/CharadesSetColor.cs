/*
 * Tints a graphic with overColor while a float update is above remainTime and with underColor at
 * or below it. The colour is written only when the value crosses to the other side.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharadesSetColor : GameViewBase
{
    public Graphic targetImage;

    public float remainTime = 10f;

    public Color overColor = Color.white;

    public Color underColor = Color.red;
    /// <summary>
    /// This field starts as true, so a first update above remainTime keeps the graphic's existing
    /// colour, while a first update at or below it sets underColor.
    /// </summary>
    private bool m_wasAbove = true;

    void Awake()
    {
        Init();

        if (null == targetImage)
        {
            targetImage = GetComponent<Graphic>();
        }
    }

    protected override void Cleanup()
    {
        base.Cleanup();

        targetImage = null;
    }

    protected override void OnFloatChange(float value)
    {
        base.OnFloatChange(value);

        bool isAbove = value > remainTime;
        if (isAbove != m_wasAbove)
        {
            targetImage.color = isAbove ? overColor : underColor;
        }
        m_wasAbove = isAbove;
    }
}
