/*
 * Holds session-wide game state as a singleton. This includes the chosen deck asset and announcer
 * data, each with a default fallback, plus round, score, mode and viral-share fields. Vibration is
 * loaded on init and saved on every set. The first-time-experience flag also lives in player
 * prefs. After init, it unlocks the starter decks for a player who has not seen the first-time
 * experience, choosing the list by whether any game has ended. It also relays code unlocks to
 * listeners and reports the session's round count to analytics on deinit.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameCore : M8.SingletonBehaviour<GameCore>
{
    public string categoryAsset;
    public string defaultCategoryAsset;
    public string previousCategoryAsset;
    public AnnouncerData announcerData;
    public AnnouncerData defaultAnnouncerData;
    public Dictionary<string, bool> currRoundScoring;
    public int numRoundsThisSession;
    public string[] cardList;
    public int score;
    public CharadesSetData viralShareTarget;
    public CharadesSetData doCongratulateViralShare;
    public bool isFreeRotation;
    public bool didARUnlock;
    public bool isVersusMode;
    public int versusRound;

    public bool isFTEFinished
    {
        get
        {
            // The experience counts as finished once any game has ended or the flag has been set.
            // Setting the flag to false does not undo the first condition.
            bool notFirstGame = PlayerPrefsUtil.GetInt("_NUM_GAMES_ENDED", 0) > 0;
            bool fteSeen = PlayerPrefsUtil.GetBool("_FTE_KEY", false);
            return notFirstGame || fteSeen;
        }
        set
        {
            PlayerPrefsUtil.SetBool("_FTE_KEY", value);
        }
    }

    private bool m_doVibrate;
    public bool doVibrate
    {
        get
        {
            return m_doVibrate;
        }
        set
        {
            m_doVibrate = value;
            PlayerPrefsUtil.SetBool("VIBRATE_KEY", value);
        }
    }

    public bool doShowNotificationPopup;
    public bool fteIntroShown;

    protected override void OnInstanceInit()
    {
        base.OnInstanceInit();

        // This goes through the property, so the loaded value (default true) is also written back
        // to prefs.
        doVibrate = PlayerPrefsUtil.GetBool("VIBRATE_KEY", true);
    }

    protected override void OnPostInstanceInit()
    {
        base.OnPostInstanceInit();
        
        CheckFTEStatus();
    }

    public delegate void OnCodeUnlock(string code);
    public event OnCodeUnlock codeUnlockEvent;

    public void CodeUnlock(string unlockDeck)
    {
        // The event is raised only when at least one listener is attached, and the deck name is
        // passed through unchanged.
        if (codeUnlockEvent != null)
        {
            codeUnlockEvent(unlockDeck);
        }
    }

    protected override void OnInstanceDeinit()
    {
        base.OnInstanceDeinit();

        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("numRoundsThisSession", numRoundsThisSession.ToString());
        AnalyticsManager.instance.TrackEvent("GameStatistics", false, dict);
    }

    public void _DEBUG_CheckFTEStatus()
    {
        CheckFTEStatus();
    }

    private void CheckFTEStatus()
    {
        bool notFirstGame = PlayerPrefsUtil.GetInt("_NUM_GAMES_ENDED", 0) > 0;
        bool fteSeen = PlayerPrefsUtil.GetBool("_FTE_KEY", false);
        // This runs on every init until the flag is set, so the unlocks repeat on each launch
        // until then. A player who has ended a game gets the older free deck list.
        if (!fteSeen)
        {
            string[] freeDecks = notFirstGame ? Constants.PRE_V3_FREE_DECKS : Constants.POST_V3_FREE_DECKS;
            for (int i = 0; i < freeDecks.Length; i++)
            {
                DeckManager.instance.UnlockDeck(freeDecks[i]);
            }
        }
    }

    public void SelectViralDeck()
    {
        // Picks a random deck from the loot decks left after FilterDecksByUnlocked with false. If
        // none are left, the category and the share target are both cleared, so GetCategoryAsset
        // returns the default.
        List<string> lootDecks = DeckManager.instance.GetDecksByType("Loot");
        DeckManager.instance.FilterDecksByUnlocked(lootDecks, false);

        if (lootDecks.Count > 0)
        {
            categoryAsset = lootDecks[UnityEngine.Random.Range(0, lootDecks.Count)];
            viralShareTarget = DeckManager.instance.GetDeckByName(GetCategoryAsset());
        }
        else
        {
            categoryAsset = string.Empty;
            viralShareTarget = null;
        }
    }

    public string GetCategoryAsset()
    {
        // A null or empty categoryAsset means the default deck is used.
        return (string.IsNullOrEmpty(categoryAsset) ? defaultCategoryAsset : categoryAsset);
    }

    public AnnouncerData GetAnnouncerData()
    {
        return null == announcerData ? defaultAnnouncerData : announcerData;
    }
}
