/*
 * Keeps a local SQLite calendar of events that feature decks. It uses the calendar to schedule
 * local notifications, list the decks featured now and decide whether to show the current event's
 * popup. On init, it opens the database and loads or picks a lasting notification group from 0 to
 * 2. It then schedules notifications if the stored option is on, and reports any launch
 * notification to analytics. Scheduling runs as a coroutine: it cancels the previously saved ids,
 * schedules one notification per start date and saves the new ids to player prefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Parse;
using UnityEngine;

public class DeckSpotlightManager : M8.SingletonBehaviour<DeckSpotlightManager>
{
    private SqliteDatabase m_db;

    public string currentEventMessage { get; private set; }

    private int m_groupId;

    protected override void OnInstanceInit()
    {
        base.OnInstanceInit();

        m_db = new SqliteDatabase("calendar.db", false);

        if (PlayerPrefsUtil.HasKey("_EventLocalNotificationGroupId"))
        {
            m_groupId = PlayerPrefsUtil.GetInt("_EventLocalNotificationGroupId", 0);
        }
        else
        {
            // Random.Range with int bounds excludes 3, which gives group 0, 1 or 2. Storing the
            // group keeps a device in the same group across launches.
            m_groupId = UnityEngine.Random.Range(0, 3);
            PlayerPrefsUtil.SetInt("_EventLocalNotificationGroupId", m_groupId);
        }

        // Startup schedules notifications only when this stored option is exactly YES.
        // SetupLocalNotifications is public and can also be called directly.
        if (PlayerPrefsUtil.GetString("_LOOT_NOTIFICATION_OPTION", string.Empty) == "YES")
        {
            SetupLocalNotifications();
        }
        // A notification that the app was launched from is reported to analytics here, during
        // init.
        if(IOSNotificationController.instance.LaunchNotification != null) {
            HandleOnLocalNotificationReceived(IOSNotificationController.instance.LaunchNotification);
        }
    }

    public void SetupLocalNotifications()
    {
        string sqlTime = SQLStringUtil.GetSQLDateTimeString(UnbiasedTime.Instance.Now());
        // Selects events that start at or after now, comparing against the SQL date-time text
        // built by SQLStringUtil. The resulting table goes to the coroutine.
        string query = "SELECT * FROM events WHERE startDate >= " + sqlTime;
        DataTable dt = m_db.ExecuteQuery(query);
        StartCoroutine(SetupLocalNotificationsAsync(dt));
    }

    private IEnumerator SetupLocalNotificationsAsync(DataTable dt)
    {
        // The ids saved by the previous run are cancelled before new ones are scheduled, so old
        // notifications don't remain queued next to the new set.
        string prevNotifs = PlayerPrefsUtil.GetString("EventsLocalNotificationId", string.Empty);
        if (!string.IsNullOrEmpty(prevNotifs))
        {
            // Ids are stored comma-separated. An entry that fails to parse comes back as 0, not
            // -1, so it is cancelled as id 0.
            string[] split = prevNotifs.Split(",".ToCharArray());
            for(var i = 0; i < split.Length; i ++)
            {
                int notifId = -1;
                int.TryParse(split[i], out notifId);
                if(notifId != -1)
                {
                    UM_NotificationController.instance.CancelLocalNotification(notifId);
                }
                // Yielding after each cancel spreads the work over several frames.
                yield return null;
            }
        }

        // dateDict records start dates that already have a notification, so two events with the
        // same start date produce only one notification.
        Dictionary<string, DataRow> dateDict = new Dictionary<string, DataRow>();
        string queuedNotifs = string.Empty;
        foreach (DataRow row in dt.Rows)
        {
            if (row["notificationMessage"] == null)
            {
                continue;
            }
            string notifCopy = row["notificationMessage"].ToString();
            if (!string.IsNullOrEmpty(notifCopy))
            {
                string dateString = row["startDate"].ToString();
                string themeDeck = row["themeDecks"] != null ? row["themeDecks"].ToString() : string.Empty;
                string weeklyDeck = row["weeklyDecks"] != null ? row["weeklyDecks"].ToString() : string.Empty;
                string messageString = row["notificationMessage"] != null ? row["notificationMessage"].ToString() : string.Empty;

                // No notification is scheduled when either linked deck is already available, when
                // the start date already has a notification, or when the message is empty.
                bool themeUnlock = !string.IsNullOrEmpty(themeDeck) && DeckManager.instance.IsDeckAvailable(themeDeck);
                bool weeklyUnlock = !string.IsNullOrEmpty(weeklyDeck) && DeckManager.instance.IsDeckAvailable(weeklyDeck);
                if (!themeUnlock
                      && !weeklyUnlock
                        && !dateDict.ContainsKey(dateString)
                        && !string.IsNullOrEmpty(messageString))
                {
                    DateTime time = ParseDate(dateString);
                    // The event's day is kept and its time is replaced with the group's hour. An
                    // event starting at 02:30 on its day is scheduled at 18:00 that day for group
                    // 1. Any other group value adds no time and leaves the hour label empty.
                    time = time.Date;

                    TimeSpan addedTime = default(TimeSpan);
                    string hourGroupString = string.Empty;

                    switch (m_groupId)
                    {
                        case 0:
                            addedTime = new TimeSpan(16, 0, 0);
                            hourGroupString = "4PMWednesday";
                            break;
                        case 1:
                            addedTime = new TimeSpan(18, 0, 0);
                            hourGroupString = "6PMWednesday";
                            break;
                        case 2:
                            addedTime = new TimeSpan(20, 0, 0);
                            hourGroupString = "8PMWednesday";
                            break;
                    }

                    time += addedTime;
                    // The delay is in whole seconds from now, because the cast drops the
                    // fractional part. A time that has already passed gives a negative delay,
                    // which is passed on unchanged.
                    TimeSpan span = (time - UnbiasedTime.Instance.Now());
                    int id = UM_NotificationController.Instance.ScheduleLocalNotification("What's Hot", messageString, (int)span.TotalSeconds, hourGroupString);
                    // Ids are joined with commas, the same format that is split at the start of
                    // the next run.
                    queuedNotifs += (string.IsNullOrEmpty(queuedNotifs) ? string.Empty : ",") + id;
                    dateDict.Add(dateString, row);
                }
            }
            yield return null;
        }

        // The stored id list is replaced only after every row has been processed.
        PlayerPrefsUtil.SetString("EventsLocalNotificationId", queuedNotifs);
    }

    public void AddSpotlight(string p_deckId, DateTime p_startDate, DateTime p_endDate)
    {
        // A deck that already appears as a weekly deck gets new times on every matching row
        // instead of a new row.
        if (!isDeckInSpotlightRotation(p_deckId))
        {
            AddToSpotlightCalendar(p_deckId, p_startDate, p_endDate);
        }
        else
        {
            UpdateSpotlightTimes(p_deckId, p_startDate, p_endDate);
        }
    }

    private bool isDeckInSpotlightRotation(string p_deckId)
    {
        string query = "SELECT * FROM events WHERE weeklyDecks=" + SQLStringUtil.MakeSQLString(p_deckId);
        DataTable dt = m_db.ExecuteQuery(query);
        return dt.Rows.Count > 0;
    }

    private void AddToSpotlightCalendar(string p_deckId, DateTime p_startDate, DateTime p_endDate)
    {
        string startDateString = SQLStringUtil.GetSQLDateTimeString(p_startDate);
        string endDateString = SQLStringUtil.GetSQLDateTimeString(p_endDate);

        // New rows carry only the dates, the weekly deck and a fixed message; themeDecks is not
        // given a value.
        string query = "INSERT INTO events(startDate,endDate,weeklyDecks,notificationMessage) Values("
                       + startDateString + ", "
                       + endDateString + ", "
                       + SQLStringUtil.MakeSQLString(p_deckId) + ", "
                       + SQLStringUtil.MakeSQLString("WHAT'S HOT! Gather some friends and play this week's bonus decks for FREE!") + ")";

        m_db.ExecuteNonQuery(query);
    }

    private void UpdateSpotlightTimes(string p_deckId, DateTime p_startDate, DateTime p_endDate)
    {
        string startDateString = SQLStringUtil.GetSQLDateTimeString(p_startDate);
        string endDateString = SQLStringUtil.GetSQLDateTimeString(p_endDate);

        string query = "UPDATE events SET startDate=" + startDateString + ", endDate=" + endDateString + " WHERE weeklyDecks=" + SQLStringUtil.MakeSQLString(p_deckId);
        m_db.ExecuteNonQuery(query);
    }

    public string[] GetSpotlightDecks()
    {
        List<string> spotlightList = new List<string>();

        // Every current event can add its theme deck and its weekly deck when the deck manager
        // knows them. The list is not deduplicated, so a deck can appear more than once.
        DataTable dt = GetCurrentEventsDatatable();

        foreach (DataRow row in dt.Rows)
        {
            if (row["themeDecks"] != null && DeckManager.instance.doesDeckExist(row["themeDecks"].ToString()))
            {
                spotlightList.Add(row["themeDecks"].ToString());
            }
            if (row["weeklyDecks"] != null && DeckManager.instance.doesDeckExist(row["weeklyDecks"].ToString()))
            {
                spotlightList.Add(row["weeklyDecks"].ToString());
            }
        }

        // A placeholder entry is added last whenever the viral cooldown is not active.
        if (!CharadesSetData.IsViralCooldown())
        {
            spotlightList.Add("MysteryDeckDummy");
        }

        return spotlightList.ToArray();
    }

    public bool isEventPopupShownForThisEvent()
    {
        string eventDateKey = PlayerPrefsUtil.GetString("_EventLocalPopupKey", string.Empty);

        string sqlTime = SQLStringUtil.GetSQLDateTimeString(UnbiasedTime.Instance.Now());
        // Lists running events with the latest start first and ties broken by the earliest end, so
        // row 0 is the newest running event.
        string query = "SELECT * FROM events WHERE startDate <= " + sqlTime + " AND endDate >= " + sqlTime + " ORDER BY startDate DESC, endDate ASC";
        DataTable dt = m_db.ExecuteQuery(query);
        if (dt.Rows.Count == 0)
        {
            return false;
        }
        // With no stored key, the newest event counts as unseen: its start date is stored and its
        // message is kept in currentEventMessage.
        if (string.IsNullOrEmpty(eventDateKey))
        {
            PlayerPrefsUtil.SetString("_EventLocalPopupKey", dt.Rows[0]["startDate"].ToString());
            currentEventMessage = dt.Rows[0]["notificationMessage"].ToString();
            return true;
        }
        DateTime oldDate = ParseDate(dt.Rows[0]["startDate"].ToString());
        DateTime lastSeenDate = ParseDate(eventDateKey);

        DateTime now = UnbiasedTime.Instance.Now();

        // The popup shows again only when the newest event started after the last one seen and
        // strictly before now. In that case the key and message are updated as in the first-time
        // case.
        if (oldDate > lastSeenDate && oldDate < now)
        {
            PlayerPrefsUtil.SetString("_EventLocalPopupKey", dt.Rows[0]["startDate"].ToString());
            currentEventMessage = dt.Rows[0]["notificationMessage"].ToString();
            return true;
        }

        return false;
    }

    private DateTime ParseDate(string p_string)
    {
        // Dates are stored as text in this exact format, down to the minute. Text in any other
        // format makes ParseExact throw a FormatException.
        return DateTime.ParseExact(p_string, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
    }

    private DataTable GetCurrentEventsDatatable()
    {
        string sqlTime = SQLStringUtil.GetSQLDateTimeString(UnbiasedTime.Instance.Now());
        // Uses the same running-event filter as the popup check, but without ordering.
        string query = "SELECT * FROM events WHERE startDate <= " + sqlTime + " AND endDate >= " + sqlTime; 

        return m_db.ExecuteQuery(query);
    }
    private void HandleOnLocalNotificationReceived(ISN_LocalNotification notification)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("text", notification.Message);
        // Analytics receives the message, the weekday and hour of the notification date, and the
        // notification's data under the HourGroup key.
        dict.Add("DateTime", (notification.Date.DayOfWeek + ", " + notification.Date.Hour + "h"));
        dict.Add("HourGroup", notification.Data);

        AnalyticsManager.instance.TrackEvent("LocalNotificationOpen", false, dict);
    }
}
