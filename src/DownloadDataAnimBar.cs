/*
 * Shows download progress from CDSManager events as a sliding bar with matching status text and a
 * scrubbed animation. Start subscribes to the events and OnDestroy unsubscribes. OnDownloadStart
 * resets the counters. OnDownloadNum records the total and, when rootAnim is set, fades the canvas
 * in and starts the slide and idle coroutines. Each downloaded bundle raises the target fraction
 * that the bar eases toward.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DownloadDataAnimBar : MonoBehaviour {

    [System.Serializable]
    public class PercentTextValue
    {
        public string text;
        public float maxPercent;
    }

	public float minSliderValue = 0.1f;

    public Slider sliderBar;
    public Text statusText;
    public float percentChangePerSecond;
    public Animation percentAnim;

    public PercentTextValue[] textValues;

    public Animation rootAnim;

    float targetPercent = 0;
    int numberOfDownloads = 0;
    int downloadsCompleted = 0;

    public void Start()
    {
        CDSManager.instance.OnDownloadStartEvent += OnDownloadStart;
        CDSManager.instance.OnDownloadNumEvent += OnDownloadNum;
        CDSManager.instance.OnAssetBundleDownloaded += OnBundleDownloaded;
    }

    void OnDestroy()
    {
        if (null == CDSManager.instance)
            return;

        CDSManager.instance.OnDownloadStartEvent -= OnDownloadStart;
        CDSManager.instance.OnDownloadNumEvent -= OnDownloadNum;
        CDSManager.instance.OnAssetBundleDownloaded -= OnBundleDownloaded;
    }

    void OnDownloadStart()
    {
        sliderBar.value = minSliderValue;
        targetPercent = 0;
        downloadsCompleted = 0;
        numberOfDownloads = 0;
    }

    void OnBundleDownloaded(string url)
    {
        downloadsCompleted++;
        OnDownloadProgress((float)downloadsCompleted / numberOfDownloads);
    }

    void OnDownloadNum(int number)
    {
        // A zero count leaves the bar hidden and the total unchanged.
        if (number == 0)
            return;
        numberOfDownloads = number;

        if (rootAnim != null)
        {
            m_lastMovedTime = Time.time;

            rootAnim.Play("FadeCanvasIn");

            StartCoroutine(SlideProgressBar());
            StartCoroutine(CheckIdleBar());
        }
    }

    float m_lastMovedTime;
    float m_lastPercent;

    void OnDownloadProgress(float percent)
    {
        // Only a real change refreshes the idle timer, so repeated equal values still let the bar
        // time out.
        if (percent != m_lastPercent)
        {
            m_lastPercent = percent;
            m_lastMovedTime = Time.time;
        }

        targetPercent = percent;
    }

    IEnumerator CheckIdleBar()
    {
        // Five seconds without progress fades the canvas out, and StopAllCoroutines also ends
        // SlideProgressBar.
        while (Time.time - m_lastMovedTime < 5)
            yield return null;

        rootAnim.Play("FadeCanvasOut");

        StopAllCoroutines();
    }

    IEnumerator SlideProgressBar()
    {
        sliderBar.value = 0;
        float lastTime = Time.time;
        while (true)
        {
            float deltaTime = Time.time - lastTime;
            lastTime = Time.time;
            // The bar moves at most percentChangePerSecond per second: at a rate of 0.5 and a 0.1
            // s frame, it advances 0.05 toward the target.
            float nextValue = Mathf.MoveTowards(sliderBar.value, targetPercent, deltaTime * percentChangePerSecond);
            float finalValue = Mathf.Max(nextValue, minSliderValue);
            sliderBar.value = finalValue;
            // Setting normalizedTime with speed 0 freezes the clip at the frame that matches the
            // bar's value.
            percentAnim[percentAnim.clip.name].normalizedTime = finalValue;
            percentAnim[percentAnim.clip.name].speed = 0;
            percentAnim.Play();

            // Array.Find returns the first match, so textValues are read in order. An entry with
            // maxPercent above the current value must exist, including one above 1 once the bar is
            // full, or reading text throws.
            string text = System.Array.Find(textValues, (x) => { return x.maxPercent > finalValue; }).text;
            statusText.text = text;

            if (finalValue >= 1.0f)
            {
                yield return new WaitForSeconds(0.5f);
                rootAnim.Play("FadeCanvasOut");
                StopAllCoroutines();
                yield break;
            }

            yield return null;
        }
    }
}
