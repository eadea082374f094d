// Replaces the Google Analytics v4 plugin's component (GoogleAnalyticsV4): each screen logged is
// printed.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogScreen(string p_title)
    {
        Debug.Log("GoogleAnalytics LogScreen " + p_title);
    }
}
