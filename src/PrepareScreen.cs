/*
 * Waits delayTime seconds after being enabled, then shows nextScreen.
 */
using UnityEngine;

public class PrepareScreen : UIScreenManager.UIScreen
{
    public float delayTime = 5.0f;
    public string nextScreen = "GameScreen";

    private float m_startTime;

    void OnEnable()
    {
        // The start time is reset on every enable, so each visit waits the full delay.
        m_startTime = Time.time;
    }

	// Update is called once per frame
	void Update ()
    {
        if ((Time.time - m_startTime) > delayTime)
        {
            // After the delay, this call repeats every frame until the screen is disabled.
            UIScreenManager.Instance.Show(nextScreen);
        }
	}
}
