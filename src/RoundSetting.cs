/*
 * Holds the round timing, scoring and timer-type settings as one lazily created shared object that
 * loads saved values from PlayerPrefs when it is built and writes them back on SaveSettings.
 */
using UnityEngine;

public class RoundSetting
{
    const string TIME_ROUND = "SETTINGS_Time_Round";
    const string TIME_CARD = "SETTINGS_Time_Card";
    const string TIME_ACCEPT = "SETTINGS_Time_Accept";
    const string TIME_PASS = "SETTINGS_Time_Pass";
    const string SCORE_ACCEPT = "SETTINGS_Score_Accept";
    const string SCORE_PASS = "SETTINGS_Score_Pass";
    const string TIMER_TYPE = "SETTINGS_Timer_Type";

    /// <summary>
    /// Field initializers act as defaults: LoadSettings passes the current values as fallbacks, so
    /// a setting never saved keeps 60, 10, 0, 0, 100 or -75.
    /// </summary>
    public int timePerRound = 60;
    public int timePerCard = 10;

    public int timeIncreasePerAccept;
    public int timeLossPerPass;

    public int acceptScore = 100;
    public int passScore = -75;

    public enum TimerType { Round, Word, Combo }
    public TimerType timerType;

    /// <summary>
    /// streakModifier and maxStreak are neither saved nor loaded, so each run starts them at 1.0
    /// and 3.
    /// </summary>
    public float streakModifier = 1.0f;
    public int maxStreak = 3;

    private RoundSetting()
    {
        LoadSettings();
    }

    public void SaveSettings()
    {
        PlayerPrefsUtil.SetInt(TIME_ROUND, timePerRound);
        PlayerPrefsUtil.SetInt(TIME_CARD, timePerCard);
        PlayerPrefsUtil.SetInt(TIME_ACCEPT, timeIncreasePerAccept);
        PlayerPrefsUtil.SetInt(TIME_PASS, timeLossPerPass);
        PlayerPrefsUtil.SetInt(SCORE_ACCEPT, acceptScore);
        PlayerPrefsUtil.SetInt(SCORE_PASS, passScore);
        PlayerPrefsUtil.SetInt(TIMER_TYPE, (int)timerType);
        PlayerPrefs.Save();
    }

    public void LoadSettings()
    {
        // The stored int is cast without a range check: 0, 1 and 2 map to Round, Word and Combo,
        // and a missing key gives Round.
        timerType = (TimerType)PlayerPrefsUtil.GetInt(TIMER_TYPE, (int)TimerType.Round);

        timePerRound = PlayerPrefsUtil.GetInt(TIME_ROUND, timePerRound);
        timePerCard = PlayerPrefsUtil.GetInt(TIME_CARD, timePerCard);

        timeIncreasePerAccept = PlayerPrefsUtil.GetInt(TIME_ACCEPT, timeIncreasePerAccept);
        timeLossPerPass = PlayerPrefsUtil.GetInt(TIME_PASS, timeLossPerPass);

        acceptScore = PlayerPrefsUtil.GetInt(SCORE_ACCEPT, acceptScore);
        passScore = PlayerPrefsUtil.GetInt(SCORE_PASS, passScore);
    }


    private static RoundSetting s_instance;
    public static RoundSetting instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new RoundSetting();
            }
            return s_instance;
        }
    }
}
