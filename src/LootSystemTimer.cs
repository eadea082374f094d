/*
 * Persisted timer that spaces out free loot unlocks. It stores the tick time of the last unlock
 * and an unlock count. The count is clamped to an index into Constants.LOOT_REWARD_TIMING, and the
 * entry there is the wait in ticks before the next unlock. The first loot is always available;
 * later ones wait until the last unlock plus that wait has passed by UnbiasedTime. OnItemUnlocked
 * advances both values, and SetNotificationForNextUnlock schedules a reminder for a Friday on or
 * after the next unlock.
 */
using UnityEngine;
using System;

public class LootSystemTimer
{
    const string KEY_LAST_LOOTUNLOCK = "LOOT_LAST_UNLOCK";
    const string KEY_NUM_LOOT = "LOOT_NUMLOOTED";

    public static bool CheckLootAvailable()
    {
        // Clamping keeps the count a valid index, so the last timing entry repeats for every later
        // unlock.
        int numLooted = Mathf.Clamp(PlayerPrefsUtil.GetInt(KEY_NUM_LOOT, 0), 0, Constants.LOOT_REWARD_TIMING.Length-1);
        if(0 == numLooted)
        {
            return true;
        }

        // if it's been enough time, then we're ready
        long nextUnlock = GetNextUnlock();
        return UnbiasedTime.Instance.Now().Ticks >= nextUnlock;
    }

    public static void OnItemUnlocked()
    {
        PlayerPrefsUtil.SetString(KEY_LAST_LOOTUNLOCK, UnbiasedTime.Instance.Now().Ticks.ToString());

        // update the unlock
        int numLooted = Mathf.Clamp(PlayerPrefsUtil.GetInt(KEY_NUM_LOOT, 0)+1, 0, Constants.LOOT_REWARD_TIMING.Length-1);
        PlayerPrefsUtil.SetInt(KEY_NUM_LOOT, numLooted);
    }

    public static long GetLastUnlock()
    {
        // A missing or unparsable value falls back to 0.
        string lastLoot = PlayerPrefsUtil.GetString(KEY_LAST_LOOTUNLOCK, "0");
        long result = 0L;
        long.TryParse(lastLoot, out result);
        // With no recorded unlock, now is stored as the last unlock, so the first wait counts from
        // this call rather than from tick 0.
        if(0==result)
        {
            result = UnbiasedTime.Instance.Now().Ticks;
            PlayerPrefsUtil.SetString(KEY_LAST_LOOTUNLOCK, result.ToString());
        }

        return result;
    }

    public static long GetNextUnlock()
    {
        int numLooted = Mathf.Clamp(PlayerPrefsUtil.GetInt(KEY_NUM_LOOT, 0), 0, Constants.LOOT_REWARD_TIMING.Length-1);
        long waitTime = Constants.LOOT_REWARD_TIMING[numLooted];
        long nextTime = GetLastUnlock() + waitTime;
        return nextTime;
    }

    public static long GetTicksUntilNextUnlock()
    {
        // if negative, then we're good to go
        long nextUnlock = GetNextUnlock();
        long now = UnbiasedTime.Instance.Now().Ticks;
        long result = nextUnlock - now;
        return result;
    }

    public static long GetNextUnlockDurationTicks()
    {
        int numLooted = Mathf.Clamp(PlayerPrefsUtil.GetInt(KEY_NUM_LOOT, 0), 0, Constants.LOOT_REWARD_TIMING.Length-1);
        return Constants.LOOT_REWARD_TIMING[numLooted];
    }

    public static void SetNotificationForNextUnlock()
    {
        // The ticks become a DateTime with an unspecified Kind.
        DateTime dt = new DateTime(GetNextUnlock());

        int groupId = 0;
        if(!PlayerPrefsUtil.HasKey("_EventLocalNotificationGroupId"))
        {
            // Integer Random.Range excludes the maximum, giving 0, 1 or 2, one per case below.
            groupId = UnityEngine.Random.Range(0, 3);  //we only want to assign a notification group once.
            PlayerPrefsUtil.SetInt("_EventLocalNotificationGroupId", groupId);
        }
        else
        {
            groupId = PlayerPrefsUtil.GetInt("_EventLocalNotificationGroupId", 0);
        }

        //get next friday from date
        int daysTillFriday = ((int)DayOfWeek.Friday - (int)dt.DayOfWeek + 7) % 7;
        DateTime nextFriday = dt.AddDays(daysTillFriday);
        // Date drops the time of day, so the group's hour is then added to midnight.
        DateTime localNotificationDate = nextFriday.Date;

        TimeSpan timeAdditive = new TimeSpan();
        string notificationGroup = string.Empty;
        switch (groupId)
        {
            case 0:
                timeAdditive = new TimeSpan(16, 0, 0);
                notificationGroup = "4PMFriday";
                break;
            case 1:
                timeAdditive = new TimeSpan(18, 0, 0);
                notificationGroup = "6PMFriday";
                break;
            case 2:
                timeAdditive = new TimeSpan(20, 0, 0);
                notificationGroup = "8PMFriday";
                break;
        }

        localNotificationDate += timeAdditive;

        TimeSpan difference = localNotificationDate - UnbiasedTime.Instance.Now();

        // Days is the whole-day part, so a reminder is scheduled only when the Friday time is at
        // least two full days away.
        if (difference.Days > 1)
        {
            // The delay is passed in whole seconds, truncated by the int cast.
            UM_NotificationController.Instance.ScheduleLocalNotification("Free deck ready", "Your next free deck is ready to unlock. Play a round to claim it!", (int)difference.TotalSeconds, notificationGroup);
        }
    }
}
