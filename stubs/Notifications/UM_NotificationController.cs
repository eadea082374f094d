// Replaces the Ultimate Mobile plugin's local notifications (UM_NotificationController), a device
// service: scheduled notifications are kept in a list and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_NotificationController
{
    private static readonly UM_NotificationController s_instance = new UM_NotificationController();

    /// <summary>
    /// The notifications waiting to be shown, in the order they were scheduled.
    /// </summary>
    public List<ISN_LocalNotification> scheduled = new List<ISN_LocalNotification>();

    private int m_lastId;

    public static UM_NotificationController instance
    {
        get { return s_instance; }
    }

    public static UM_NotificationController Instance
    {
        get { return s_instance; }
    }

    /// <summary>
    /// Schedules a notification p_seconds from now, carrying p_data back to the game when it is
    /// opened; returns its id for CancelLocalNotification.
    /// </summary>
    public int ScheduleLocalNotification(string p_title, string p_message, int p_seconds, string p_data = "")
    {
        m_lastId++;
        ISN_LocalNotification notification = new ISN_LocalNotification(DateTime.Now.AddSeconds(p_seconds), p_message, p_data);
        notification.Id = m_lastId;
        notification.Title = p_title;
        scheduled.Add(notification);
        Debug.Log("Notification scheduled: #" + notification.Id + " \"" + p_title + "\" \"" + p_message + "\" at "
                  + notification.Date.ToString("yyyy-MM-dd HH:mm:ss") + " (" + p_data + ")");
        return notification.Id;
    }

    public void CancelLocalNotification(int p_id)
    {
        if (scheduled.RemoveAll(n => n.Id == p_id) > 0)
        {
            Debug.Log("Notification cancelled: #" + p_id);
        }
    }

    /// <summary>
    /// Cancels every scheduled notification (on a device this clears the badge too).
    /// </summary>
    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
        Debug.Log("Notifications all cancelled");
    }
}
