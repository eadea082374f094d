/*
 * One column of the slot machine. Awake caches its RectTransform, and SetupCells puts the winning
 * deck on the winning cell's PickCategoryButton. The spin speed, timing and finish event fields
 * are declared alongside.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class SlotMachineColumn : MonoBehaviour
{
    public delegate void OnFinishSpinCallback();

    RectTransform m_rectTransform;

    public RectTransform[] cells;
    public Button winningCell;
    public float spinSpeed = 10f;
    public float spinRampupTime = 0.5f;
    public float spinSlowdownTime = 0.5f;
    public float spinDuration = 5f;
    public float durationRandom = 2.5f;
    public float middleY = -186.667f;

    public AudioClip onFinishClip;

    bool m_isSpinning;
    float m_currSpinSpeed;

    public event OnFinishSpinCallback OnFinishSpin;

    void Awake()
    {
        m_rectTransform = transform as RectTransform;
    }

    public void SetupCells(string winningDeckId)
    {
        // winningCell must carry a PickCategoryButton; file is set before Init so that Init sees
        // the given deck id.
        PickCategoryButton button = winningCell.gameObject.GetComponent<PickCategoryButton>();
        button.file = winningDeckId;
        button.Init();
    }
}
