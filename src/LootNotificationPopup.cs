/*
 * Asks whether to enable notifications for loot unlocks. Each button stores its choice under the
 * same PlayerPrefs key and logs it. SlotUnlockPopup reads that key and the maybe counter to decide
 * whether to offer this popup again. Yes also registers for push notifications when a
 * PushBehaviour exists, and schedules the spotlight and next-loot local notifications.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootNotificationPopup : UITransitionScreen
{
    public override void Show()
    {
        base.Show();
        TransitionIn();

        var parms = new Dictionary<string, string>();
        parms.Add("NotificationPopup", "Enter");
        AnalyticsManager.instance.TrackEvent("SlotMachine", false, parms);
        AnalyticsManager.instance.TrackEvent("LootSystemNotificationPopup", false, null);
    }

    public void MaybeLater()
    {
        PlayerPrefsUtil.SetString("_LOOT_NOTIFICATION_OPTION", "MAYBE");
        // The counter only grows; once it reaches the limit, SlotUnlockPopup stops offering the
        // popup.
        int count = PlayerPrefsUtil.GetInt("_LOOT_NOTIF_MAYBE_COUNT", 0);
        PlayerPrefsUtil.SetInt("_LOOT_NOTIF_MAYBE_COUNT", count + 1);

        var parms = new Dictionary<string, string>();
        parms.Add("NotificationButton", "Maybe");
        AnalyticsManager.instance.TrackEvent("SlotMachine", false, parms);
    }

    public void Yes()
    {
        PlayerPrefsUtil.SetString("_LOOT_NOTIFICATION_OPTION", "YES");

        var parms = new Dictionary<string, string>();
        parms.Add("NotificationButton", "Yes");
        AnalyticsManager.instance.TrackEvent("SlotMachine", false, parms);

        var push = GameObject.FindObjectOfType<PushBehaviour>();
        if(null != push)
        {
            push.RegisterForPushNotifications();
        }

        DeckSpotlightManager.instance.SetupLocalNotifications();
        LootSystemTimer.SetNotificationForNextUnlock();
    }

    public void No()
    {
        PlayerPrefsUtil.SetString("_LOOT_NOTIFICATION_OPTION", "NO");

        var parms = new Dictionary<string, string>();
        parms.Add("NotificationButton", "No");
        AnalyticsManager.instance.TrackEvent("SlotMachine", false, parms);
    }
}
