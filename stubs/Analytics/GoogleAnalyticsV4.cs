// Replaces the Google Analytics v4 plugin's component (GoogleAnalyticsV4): each screen logged is
// printed and kept in screens.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>
    /// Every screen logged, oldest first.
    /// </summary>
    public static List<string> screens = new List<string>();

    public void LogScreen(string p_title)
    {
        screens.Add(p_title);
        Debug.Log("GoogleAnalytics LogScreen " + p_title);
    }
}
