/*
 * Grants the deck picked on the slot machine. Show raises a persisted unlock count, logs
 * analytics, unlocks the deck by category and store id, advances LootSystemTimer and marks the
 * first-time experience finished. OnScreenEnd uses the stored notification choice to decide
 * whether to offer the loot notification popup. It then moves on at the end of the frame to the
 * versus or solo results screen.
 */
using UnityEngine;
using MelveRiaMobile.Framework;
using System.Collections;
using System.Collections.Generic;

public class SlotUnlockPopup : UITransitionScreen
{
    public PickCategoryButton buttonSetup;

    public override void Show()
    {
        base.Show();

        int numSlotsUnlocked = PlayerPrefsUtil.GetInt("_LOOT_SYSTEM_UNLOCK_NUM", 0);
        PlayerPrefsUtil.SetInt("_LOOT_SYSTEM_UNLOCK_NUM", numSlotsUnlocked + 1);

        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("unlockTarget", GameCore.instance.categoryAsset);
        // The logged count is the new total, e.g. 2 when the stored value was 1.
        parms.Add("numUnlocked", (numSlotsUnlocked + 1).ToString());
        AnalyticsManager.instance.TrackEvent("SlotMachine", false, parms);


        // Checked before isFTEFinished is set below, so this event fires only for the unlock that
        // ends the first-time experience.
        if (!GameCore.instance.isFTEFinished)
        {
            var fteUnlock = new Dictionary<string, string>();
            fteUnlock.Add("LootUnlock", GameCore.instance.categoryAsset);
            AnalyticsManager.instance.TrackEvent("FTELootSystem", false, fteUnlock);
            AnalyticsManager.instance.TrackUserFlow("FTELootSystem");
        }

        CharadesSetData set = DeckManager.instance.GetDeckByName(GameCore.instance.GetCategoryAsset());
        buttonSetup.file = GameCore.instance.GetCategoryAsset();
        buttonSetup.Init();
        // set is used without a null check, so the selected category must exist in the deck
        // manager.
        if(!string.IsNullOrEmpty(set.storeId))
        {
            DeckManager.instance.UnlockDeck(set.storeId);
            DeckManager.instance.UnlockDeck(GameCore.instance.categoryAsset);
        }
        else
        {
            DeckManager.instance.UnlockDeck(GameCore.instance.categoryAsset);
        }

        // Advances the loot timer, so the next free deck waits for the next timing entry.
        LootSystemTimer.OnItemUnlocked();
        GameCore.instance.isFTEFinished = true;
        TransitionIn();
    }

    public override void OnBack()
    {
        TransitionOut();
        // The selection is cleared after the transition starts, so later screens see no category.
        GameCore.instance.categoryAsset = null;
    }

    public void OnScreenEnd()
    {
        // do we need to show the popup
        string notifOption = PlayerPrefsUtil.GetString("_LOOT_NOTIFICATION_OPTION", string.Empty);
        bool isMaybe = notifOption == "MAYBE";
        bool isUndecided = string.IsNullOrEmpty(notifOption);
        int maybeCount = PlayerPrefsUtil.GetInt("_LOOT_NOTIF_MAYBE_COUNT", 0);
        // Offered when the player has not chosen or chose maybe, and the maybe count is under the
        // limit; a stored YES or NO never shows it again.
        GameCore.instance.doShowNotificationPopup = (isUndecided || isMaybe) && (maybeCount < Constants.LOOT_NOTIFICATION_MAYBE_NOSHOW_LIMIT);

        StartCoroutine(DelayShowNextScreen());
    }

    IEnumerator DelayShowNextScreen()
    {
        yield return new WaitForEndOfFrame();
        if (GameCore.instance.isVersusMode)
        {
            // After the last versus round the game over screen shows and the round counter resets
            // to 0; otherwise another round starts.
            if (GameCore.instance.versusRound == Constants.VERSUS_NUM_ROUNDS)
            {
                UIScreenManager.Instance.Show("VersusGameOver");
                GameCore.instance.versusRound = 0;
            }
            else
            {
                UIScreenManager.Instance.Show("GameScreen");
            }
        }
        else
        {
            UIScreenManager.Instance.Show("GameOverScreen");
        }
    }
}
